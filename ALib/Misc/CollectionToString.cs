/*
 * Turns a dictionary into text lines, one per entry in the dictionary's enumeration order, with
 * key and value joined by the given separator.
 */
using System.Collections.Generic;

namespace ALib.Misc
{
    public class CollectionToString
    {
        /// <summary>
        /// One "key&lt;separator&gt;value" line per entry.
        /// </summary>
        public static List<string> DictionaryToString<TKey, TValue>(IDictionary<TKey, TValue> dictionary, string separator)
        {
            var lines = new List<string>();
            foreach (var item in dictionary)
            {
                lines.Add(item.Key + separator + item.Value);
            }
            return lines;
        }
    }
}
