/*
 * Wraps one data item as a grid row with its position, a string key, display attributes, nested
 * grids and loading and selection flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Tallabex.Grid;

public class GridRow<T> : IGridRow<T>
{
  public T Model { get; }

  public int Index { get; }

  public string Key { get; }

  public GridAttributes Attributes { get; set; }

  public HashSet<IJsonGrid> Grids { get; set; }

  public Func<Task> Callback { get; set; }

  public bool IsLoading { get; set; }

  public bool IsSelected { get; set; }

  public GridRow(T model, int index, IGrid grid)
  {
    this.Index = index;
    this.Model = model;
    // Model is set first because the key column reads its value through this row; with no matching
    // column or a null value, the key falls back to the grid name plus the index, e.g. "orders"
    // and 3 give "orders3".
    this.Key = grid.Columns.FirstOrDefault(f => f.Name == grid.RowKey)?.ColumnValueFor(this as IGridRow<object>)?.ToString() ?? grid.Name + index.ToString();
  }
}
