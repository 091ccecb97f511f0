/*
 * Orders rows by one column's expression. It keeps no position or direction of its own: each read
 * of Index and Order asks the grid's sort, which parses the query again. GridSort decides which
 * column calls By first and which ones call ThenBy.
 */
using System.Text.Json.Serialization;

namespace Tallabex.Grid
{
    /// <summary>
    /// The sort of one column. Its position and direction come from the grid's sort.
    /// </summary>
    public class GridColumnSort<T, TValue> : IGridColumnSort<T, TValue> where T : class
    {
        [JsonIgnore]
        public IGridColumn<T, TValue> Column { get; set; }

        public int? Index => Column.Grid.Sort[Column]?.Index;

        public GridSortOrder? Order => Column.Grid.Sort[Column]?.Order;

        public bool? IsEnabled { get; set; }

        public GridSortOrder FirstOrder { get; set; }

        public GridColumnSort(IGridColumn<T, TValue> column)
        {
            Column = column;
            FirstOrder = GridSortOrder.Asc;
        }

        public IQueryable<T> By(IQueryable<T> items)
        {
            // A column that is not in the sort has a null Order, so it sorts ascending.
            return Order == GridSortOrder.Desc
                ? items.OrderByDescending(Column.Expression!)
                : items.OrderBy(Column.Expression!);
        }

        public IQueryable<T> ThenBy(IOrderedQueryable<T> items)
        {
            return Order == GridSortOrder.Desc
                ? items.ThenByDescending(Column.Expression!)
                : items.ThenBy(Column.Expression!);
        }
    }
}
