/*
 * Builds grids over an in-memory source and wraps them as JsonGrid objects, optionally with a
 * partial view name and a copy of the query.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Primitives;

namespace Tallabex.Grid;

public static class GridFactory
{
    public static JsonGrid<T> CreateGrid<T>(IEnumerable<T> source,
        IDictionary<string, StringValues> query = null) where T : class
    {
        return CreateGrid(string.Empty, source, query);
    }

    public static JsonGrid<T> CreateGrid<T>(string partialViewName,
        IEnumerable<T> source,
        IDictionary<string, StringValues> query = null) where T : class
    {
        // The query is copied into a case-insensitive dictionary, so a lookup for "page" also
        // finds "Page". A null query stays null.
        var grid = new Grid<T>(source)
        {
            Query = query == null
                ? query
                : new Dictionary<string, StringValues>(query, StringComparer.OrdinalIgnoreCase)
        };

        return new JsonGrid<T>(grid)
        {
            PartialViewName = partialViewName
        };
    }

    public static JsonGrid<T> CreateEmptyGrid<T>() where T : class
    {
        // ApplyDefaults is called on the grid before it is returned.
        var grid = CreateGrid(string.Empty, Enumerable.Empty<T>());
        grid.ApplyDefaults();
        return grid;
    }
}
