/*
 * Returns the current Unix time in whole seconds, truncated to an int.
 */
using System;

namespace obvenor.Utils
{
    public static class TimeUtils
    {
        public static int NowSeconds() => (int)(DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds;
    }
}
