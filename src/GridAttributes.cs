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

        }

        public object GetOrDefault(string key)
        {
            // A missing key returns null rather than throwing KeyNotFoundException.
            return TryGetValue(key, out var presult) ? presult : null;
        }
    }

}
