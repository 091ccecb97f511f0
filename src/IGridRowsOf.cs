/*
 * Typed row set that enumerates IGridRow<T>, maps items to attributes and nested grids, removes
 * items and returns rows as a List.
 */
using System.Collections;
using System.Text.Json.Serialization;

namespace Tallabex.Grid;

public interface IGridRowsOf<T>: 
    IGridRows<T>, 
    IEnumerable<IGridRow<T>>
{
    [JsonIgnore]
    IGrid<T> Grid { get; }

    Func<T, object> Attributes { get; set; }

    HashSet<Func<T, int, IJsonGrid>> RowGrids { get; set; }

    bool Remove(T item);

    List<IGridRow<T>> AsList();
}
