using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Primitives;

namespace Tallabex.Grid
{
    /// <summary>
    /// The default grid class.
    /// </summary>
    /// <typeparam name="T">The item type.</typeparam>
    public class Grid<T> : IGrid<T> where T : class
    {
        #region Constructors

        /// <summary>
        /// Constructs the grid.
        /// </summary>
        /// <param name="source">The source that is used to gather
        /// the items to be displayed in this grid.</param>
        public Grid(IEnumerable<T> source)
        {
            // Text settings start empty rather than null. Id, RowKey, EmptyText, Query,
            // ServiceProvider and Pager stay null until a caller sets them.
            Url = "";
            Name = "";
            Title = "";
            FooterPartialViewName = "";
            HeaderPartialViewName = "";
            // The source is wrapped as a queryable, so later steps can compose expressions over
            // it. A null source throws here.
            Source = source.AsQueryable();
            // Excel-style filtering and automatic processing are the defaults until a caller
            // changes them.
            FilterMode = GridFilterMode.Excel;
            Mode = GridProcessingMode.Automatic;
            Attributes = new GridAttributes();
            // A set holds each processor instance only once, so adding the same instance twice
            // does not run it twice.
            Processors = new HashSet<IGridProcessor<T>>();
            // Columns, rows and sort receive this grid itself. By this point the source, modes and
            // attributes are already assigned.
            Columns = new GridColumns<T>(this);
            Rows = new GridRows<T>(this);
            Sort = new GridSort<T>(this);
            Processors.Add(Sort);
            // Header and footer totals start as separate empty lists, so changing one does not
            // affect the other.
            HeaderColumns = new GridTotalListColumns<T>();
            FooterColumns = new GridTotalListColumns<T>();
            // The key is the item type's full name; for T = App.Person it is "App.Person". Two
            // grids over the same item type share one key.
            Key = typeof(T).ToString();
        }

        #endregion


        #region IGrid<T> Members

        /// <summary>
        /// The grid key.
        /// </summary>
        public string Key { get; }


        /// <summary>
        /// The row identifier.
        /// </summary>
        /// <remarks>
        /// If the row key is not set it is generated on initialize.
        /// You should generate the row key manually for select and edit functionality.
        /// </remarks>
        public string RowKey { get; set; }


        /// <summary>
        /// The URL.
        /// </summary>
        public string Url { get; set; }


        /// <summary>
        /// The ID.
        /// </summary>
        public string Id { get; set; }


        /// <summary>
        /// The name.
        /// </summary>
        public string Name { get; set; }


        /// <summary>
        /// The title.
        /// </summary>
        public string Title { get; set; }


        /// <summary>
        /// The empty text.
        /// </summary>
        public string EmptyText { get; set; }


        /// <summary>
        /// The sort.
        /// </summary>
        public IGridSort<T> Sort { get; set; }


        /// <summary>
        /// The source.
        /// </summary>
        public IQueryable<T> Source { get; set; }


        /// <summary>
        /// The query string.
        /// </summary>
        public IDictionary<string, StringValues> Query { get; set; }


        /// <summary>
        /// The processing mode.
        /// </summary>
        public GridProcessingMode Mode { get; set; }


        /// <summary>
        /// The service provider.
        /// </summary>
        public IServiceProvider ServiceProvider { get; set; }


        /// <summary>
        /// The filter mode.
        /// </summary>
        public GridFilterMode FilterMode { get; set; }


        /// <summary>
        /// The footer partial view name.
        /// </summary>
        public string FooterPartialViewName { get; set; }


        /// <summary>
        /// The header partial view name.
        /// </summary>
        public string HeaderPartialViewName { get; set; }


        /// <summary>
        /// The HTML attributes.
        /// </summary>
        public GridAttributes Attributes { get; set; }


        /// <summary>
        /// The processors.
        /// </summary>
        public HashSet<IGridProcessor<T>> Processors { get; set; }


        /// <summary>
        /// The columns.
        /// </summary>
        IGridColumns<IGridColumn> IGrid.Columns =>
            Columns;


        /// <summary>
        /// The columns.
        /// </summary>
        public IGridColumnsOf<T> Columns { get; set; }


        /// <summary>
        /// The rows.
        /// </summary>
        IGridRows<object> IGrid.Rows =>
            Rows;


        /// <summary>
        /// The rows.
        /// </summary>
        public IGridRowsOf<T> Rows { get; set; }


        /// <summary>
        /// The pager.
        /// </summary>
        IGridPager IGrid.Pager =>
            Pager;


        /// <summary>
        /// The pager.
        /// </summary>
        public IGridPager<T> Pager { get; set; }


        /// <summary>
        /// The header columns.
        /// </summary>
        public IListGridColumnsOf<T> HeaderColumns { get; set; }


        /// <summary>
        /// The header columns.
        /// </summary>
        IListGridColumns<IGridTotalColumns<IGridTotalColumn>> IGrid.HeaderColumns =>
            HeaderColumns;


        /// <summary>
        /// The footer columns.
        /// </summary>
        public IListGridColumnsOf<T> FooterColumns { get; set; }


        /// <summary>
        /// The footer columns.
        /// </summary>
        IListGridColumns<IGridTotalColumns<IGridTotalColumn>> IGrid.FooterColumns =>
            FooterColumns;

        #endregion
    }
}
