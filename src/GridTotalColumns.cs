using System.Text.Json.Serialization;

namespace Tallabex.Grid
{
    /// <summary>
    /// One footer total row. The builder given to the constructor fills it in when Build runs.
    /// </summary>
    public class GridTotalColumns<T> : List<IGridTotalColumn<T>>, IGridTotalColumnsOf<T> where T : class
    {
        [JsonIgnore]
        public IGrid<T> Grid { get; set; }

        private Action<IGridTotalColumnsOf<T>> Builder { get; set; }

        public GridTotalColumns(IGrid<T> grid, Action<IGridTotalColumnsOf<T>> builder)
        {
            Grid = grid;
            Builder = builder;
        }

        /// <summary>
        /// Adds the specified column to the grid.
        /// </summary>
        public IGridTotalColumn<T> Add(string value = "")
        {
            // Cell with fixed text. The default adds an empty cell.
            return Add(_ => value);
        }

        public IGridTotalColumn<T> Add(Func<IGrid<T>, string> expression)
        {
            var column = new GridTotalColumn<T>(Grid, expression);
            base.Add(column);
            return column;
        }

        /// <summary>
        /// Adds the specified column to the grid.
        /// </summary>
        public IGridTotalColumn<T> Insert(int index)
        {
            return Insert(index, _ => "");
        }

        /// <summary>
        /// Adds the specified column to the grid.
        /// </summary>
        public IGridTotalColumn<T> Insert(int index, Func<IGrid<T>, string> expression)
        {
            var column = new GridTotalColumn<T>(Grid, expression);
            base.Insert(index, column);
            return column;
        }

        /// <summary>
        /// The builder runs first, and span indexes are then given only to visible cells. A cell
        /// hidden by the builder therefore takes no span.
        /// </summary>
        public void Build()
        {
            // De rijen properties invullen.
            Builder?.Invoke(this);

            // Indexen voor Spans
            HtmlGridExtensions.AddColumnIndexes(this.Where(w => !w.IsHidden));
        }
    }
}
