/*
 * Pager whose paging is off by default; it records the total row count before returning the items.
 */
using System;
using System.Linq;

namespace Tallabex.Grid;

public class LocalGridPager<T> : GridPager<T>
{
  public bool Local => true;

  public LocalGridPager(IGrid<T> grid)
    : base(grid)
  {
    this.RowsPerPage = 0;
  }

  public override IQueryable<T> Process(IQueryable<T> items)
  {
    this.TotalRows = items.Count();
    // Zero rows per page means no paging, so only the count is taken.
    if (this.RowsPerPage == 0)
      return items;
    // When paging is on, unordered queries get a constant ordering.
    if (!GridQuery.IsOrdered(items))
      items = items.OrderBy(_ => 0);
    return items;
  }
}
