/*
 * Sort processor whose indexer gives a column's sort index and order, or null.
 */
using System.Text.Json.Serialization;

namespace Tallabex.Grid;

public interface IGridSort<T>: IGridProcessor<T>
{
    [JsonIgnore]
    IGrid<T> Grid { get; set; }

    (int Index, GridSortOrder Order)? this[IGridColumn<T> column] { get; }
}
