using System.Collections.Generic;
using System.Linq;

namespace TrackIS.SharedMethods
{
    /// <summary>
    /// IsNullOrEmpty() on strings, lists and dictionaries, as the connectors call it.
    /// </summary>
    public static class CollectionExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> collection)
        {
            return collection == null || !collection.Any();
        }
    }
}
