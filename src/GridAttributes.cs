/*
 * Holds named attribute values in a dictionary, optionally copied from an object's public
 * properties, with a lookup that returns null for missing keys.
 */
using System.Collections.Generic;

namespace Tallabex.Grid
{
    public class GridAttributes : Dictionary<string, object>
    {
        public GridAttributes()
        {

        }

        public GridAttributes(object attributes)
        {
            // Each public property becomes an entry; a null object gives none.
            foreach (var property in attributes?.GetType().GetProperties() ?? [])
            {
                // The indexer overwrites any existing entry rather than throwing on a repeated
                // name.
                this[property.Name] = property.GetValue(attributes, null);
            }
        }

        public object GetOrDefault(string key)
        {
            return TryGetValue(key, out var value) ? value : null;
        }
    }

}
