/*
 * The typed form of a grid. It declares the data source, sorting, paging, processors and column
 * sets against the row type T.
 */
using System.Collections.Generic;
using System.Linq;
using Tallabex.Grid.Json;

namespace Tallabex.Grid;

public interface IGrid<T> : IGrid
{
    IGridSort<T> Sort { get; set; }
    IQueryable<T> Source { get; set; }
    HashSet<IGridProcessor<T>> Processors { get; set; }
    IGridColumnsOf<T> Columns { get; }
    IGridRowsOf<T> Rows { get; }
    IGridPager<T> Pager { get; set; }
    IListGridColumnsOf<T> HeaderColumns { get; }
    IListGridColumnsOf<T> FooterColumns { get; }
}
