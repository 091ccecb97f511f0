/*
 * Filter settings in three layers: untyped settings with nullable flags, First and Second
 * sub-filters and an Operator string; a typed layer that applies itself to an IQueryable<T>; and a
 * layer bound to its column.
 */
using System.Text.Json.Serialization;

namespace Tallabex.Grid;

public interface IGridColumnFilter
{
    string? Name { get; set; }

    bool? IsEnabled { get; set; }

    string? DefaultMethod { get; set; }

    GridFilterCase? Case { get; set; }

    GridFilterType? Type { get; set; }

    IReadOnlyList<Models.SelectListItem>? Options { get; set; }

    string? Operator { get; set; }

    IGridFilter? First { get; set; }

    IGridFilter? Second { get; set; }
}

public interface IGridColumnFilter<T>: IGridColumnFilter
{
    IQueryable<T> Apply(IQueryable<T> items);
}

public interface IGridColumnFilter<T, TValue>: IGridColumnFilter<T>, IGridColumnFilter
{
    [JsonIgnore]
    IGridColumn<T, TValue> Column { get; set; }
}
