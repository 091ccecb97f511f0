using System.Extensions.Collections.Generic;
using System.Linq.Expressions;
using Microsoft.Extensions.Primitives;

namespace Tallabex.Grid
{
    /// <summary>
    /// Reads a grid's request query and the state of its row query.
    /// </summary>
    public static class GridQuery
    {
        /// <summary>
        /// Whether the query already orders its rows somewhere along its chain of calls.
        /// </summary>
        public static bool IsOrdered<T>(IQueryable<T> items)
        {
            var expression = items.Expression;
            while (expression is MethodCallExpression call)
            {
                if (call.Method.DeclaringType == typeof(Queryable)
                    && call.Method.Name is "OrderBy" or "OrderByDescending" or "ThenBy" or "ThenByDescending")
                {
                    return true;
                }

                // The first argument of a Queryable call is its source.
                expression = call.Arguments.FirstOrDefault();
            }

            return false;
        }

        /// <summary>
        /// A named grid reads only the keys that start with its name and a dash, e.g. "orders-sort".
        /// </summary>
        internal static string Prefix(IGrid grid)
        {
            return string.IsNullOrEmpty(grid.Name) ? "" : grid.Name + "-";
        }

        internal static StringValues Value(IGrid grid, string key)
        {
            return grid.Query?.GetOrDefault(Prefix(grid) + key) ?? StringValues.Empty;
        }
    }
}
