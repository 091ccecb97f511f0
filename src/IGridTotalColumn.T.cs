/*
 * Typed total column whose Grid property is kept out of JSON.
 */
using System.Text.Json.Serialization;

namespace Tallabex.Grid;

public interface IGridTotalColumn<T> : IGridTotalColumn, IGridHtmlColumn
{
    [JsonIgnore]
    IGrid<T> Grid { get; }
}
