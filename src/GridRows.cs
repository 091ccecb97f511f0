/*
 * Builds a grid's rows lazily on first enumeration and keeps them in one cached list. The grid
 * source goes through the grid's processors and is then materialized, and each item is wrapped in
 * a row with its nested grids and attributes. Header and footer total columns are built once the
 * cache is set. Remove and AsList build the cache first, and all of them share the same list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Tallabex.Grid;

public class GridRows<T> : IGridRowsOf<T>, IGridRows<T>, IEnumerable<IGridRow<T>>, IEnumerable
{
  [JsonIgnore]
  public IGrid<T> Grid { get; set; }

  public Func<T, object> Attributes { get; set; }

  public HashSet<Func<T, int, IJsonGrid>> RowGrids { get; set; }

  private List<IGridRow<T>> Cache { get; set; }

  public bool HasGrids => this.Any(a => a.Grids?.Count > 0);

  public GridRows(IGrid<T> grid)
  {
    this.Grid = grid;
    this.RowGrids = new HashSet<Func<T, int, IJsonGrid>>();
  }

  public virtual IEnumerator<IGridRow<T>> GetEnumerator()
  {
    // The cache is built only once, so later changes to the grid source or processors are not seen
    // by this instance.
    if (this.Cache == null)
    {
      IQueryable<T> source = this.Grid.Source;
      // Pre and Post processors run only in Automatic mode, all Pre ones first.
      if (this.Grid.Mode == GridProcessingMode.Automatic)
      {
        foreach (IGridProcessor<T> processor in this.Grid.Processors.Where(proc => proc.ProcessorType == GridProcessorType.Pre))
          source = processor.Process(source);
        foreach (IGridProcessor<T> processor in this.Grid.Processors.Where(proc => proc.ProcessorType == GridProcessorType.Post))
          source = processor.Process(source);
      }
      // ToArray runs the query; Materialize processors then run in every mode, on the in-memory
      // array.
      T[] array = source.ToArray();
      foreach (IGridProcessor<T> processor in this.Grid.Processors.Where(proc => proc.ProcessorType == GridProcessorType.Materialize))
        array = processor.Process(array.AsQueryable()).ToArray();
      // The index is the position after all processing, so fallback keys and row grids follow the
      // final order.
      this.Cache = array.Select((model, index) => (IGridRow<T>) new GridRow<T>(model, index, this.Grid)
      {
        Grids = new HashSet<IJsonGrid>(this.CreateRowGrids(model, index)),
        Attributes = new GridAttributes(this.Attributes?.Invoke(model))
      }).ToList();
      foreach (IGridTotalColumnsOf<T> columnsOf in this.Grid.HeaderColumns.Cast<IGridTotalColumnsOf<T>>())
        columnsOf.Build();
      foreach (IGridTotalColumnsOf<T> columnsOf in this.Grid.FooterColumns.Cast<IGridTotalColumnsOf<T>>())
        columnsOf.Build();
    }
    return this.Cache.GetEnumerator();
  }

  public bool Remove(T item)
  {
    // Called only to force the cache to be built; the returned enumerator is discarded.
    this.GetEnumerator();
    IGridRow<T> gridRow = this.Cache?.FirstOrDefault(f => f.Model.Equals(item));
    // Removes only the first row whose model equals the item, leaving the other rows' indexes and
    // keys unchanged.
    return gridRow != null && this.Cache.Remove(gridRow);
  }

  public List<IGridRow<T>> AsList()
  {
    this.GetEnumerator();
    // Returns the cached list itself, so edits to it change what later enumeration yields.
    return this.Cache;
  }

  IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

  private IEnumerable<IJsonGrid> CreateRowGrids(T model, int index)
  {
    // Factories are read from the grid's own Rows, not from this instance's RowGrids.
    foreach (Func<T, int, IJsonGrid> rowGrid in this.Grid.Rows.RowGrids)
    {
      IJsonGrid grid = rowGrid(model, index);
      // Null results are skipped, so a row can end up with empty Grids.
      if (grid != null)
        yield return grid;
    }
  }
}
