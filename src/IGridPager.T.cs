/*
 * Typed pager that also processes the item query; Grid stays out of JSON.
 */
using System.Text.Json.Serialization;

namespace Tallabex.Grid;

public interface IGridPager<T>: IGridProcessor<T>, IGridPager
{
    [JsonIgnore]
    IGrid<T> Grid { get; }
}
