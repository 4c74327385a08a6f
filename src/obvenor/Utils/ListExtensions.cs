/*
 * Picks a uniformly random element using Unity's Random, or returns default for a null or empty
 * list.
 */
using System.Collections.Generic;

namespace obvenor.Utils
{
    public static class ListExtensions
    {
        public static T RandomItem<T>(this IList<T> list)
        {
            if (list == null || list.Count == 0)
                return default(T);
            
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
