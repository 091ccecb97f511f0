/*
 * Sort contracts: Index and Order are read-only, the enable flag and first order are settable, and
 * typed layers order an IQueryable<T> first or as a later key.
 */
namespace Tallabex.Grid;

public interface IGridColumnSort
{
    int? Index { get; }

    GridSortOrder? Order { get; }

    bool? IsEnabled { get; set; }

    GridSortOrder FirstOrder { get; set; }
}

public interface IGridColumnSort<T>: IGridColumnSort
{
    IQueryable<T> By(IQueryable<T> items);

    IQueryable<T> ThenBy(IOrderedQueryable<T> items);
}

public interface IGridColumnSort<T, TValue>: IGridColumnSort<T>, IGridColumnSort
{
    IGridColumn<T, TValue> Column { get; set; }
}
