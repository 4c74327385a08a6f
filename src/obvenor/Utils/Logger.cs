using UnityEngine;

namespace obvenor.Utils
{
    /// <summary>
    /// The flags are read on every call, so toggling them through Obvenor takes effect immediately.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Rich-text tag that Unity's console renders in white.
        /// </summary>
        private const string WhiteTag = "<color=white>obvenor</color>:";

        public static bool EnableInfos = true;
        public static bool EnableErrors = true;
        
        public static void Info(string message)
        {
            if (EnableInfos)
            {
                Debug.Log($"{WhiteTag} {message}");
            }
        }
        
        public static void Error(string message)
        {
            if (EnableErrors)
            {
                Debug.LogError($"{WhiteTag} {message}");
            }
        }
    }
}
