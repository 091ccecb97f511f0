/*
 * Looks up a query-style value by key. A missing key gives StringValues.Empty instead of throwing.
 */
using Microsoft.Extensions.Primitives;

namespace System.Extensions.Collections.Generic
{
    public static class DictionaryExtensions
    {
        public static StringValues GetOrDefault(this IDictionary<string, StringValues> dictionary, string key)
        {
            return dictionary.TryGetValue(key, out StringValues value) ? value : StringValues.Empty;
        }
    }
}
