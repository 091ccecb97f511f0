using System.Text.Json.Serialization;

namespace Tallabex.Grid
{
    /// <summary>
    /// One cell of a footer total row. Its value comes from the whole grid, not from a single row.
    /// </summary>
    public class GridTotalColumn<T> : IGridTotalColumn<T> where T : class
    {
        [JsonIgnore]
        public IGrid<T> Grid { get; set; }

        /// <summary>
        /// Format methode om de waarde te converten
        /// </summary>
        public string Format { get; set; }

        public bool IsHidden { get; set; }

        public ClassMapper CssClasses { get; set; }

        public StyleMapper HtmlStyles { get; set; }

        public GridAttributes Attributes { get; set; }

        public Func<IGrid<T>, string> Expression { get; set; }

        public int StartColumnIndex { get; set; }

        public int EndColumnIndex { get; set; }

        public int RowIndex { get; }

        public GridTotalColumn(IGrid<T> grid, Func<IGrid<T>, string> expression)
        {
            Grid = grid;
            CssClasses = new ClassMapper();
            HtmlStyles = new StyleMapper();
            Expression = expression;
            Attributes = new GridAttributes();
            // Fixed when the cell is created: with 2 header rows it is 1, and with none it is -1.
            RowIndex = grid.HeaderColumns.Count - 1;
        }

        /// <summary>
        /// Verkrijg de waarde van de kolom voor de rij.
        /// </summary>
        public virtual string ColumnValue()
        {
            try
            {
                // A null Expression gives null.
                return Expression?.Invoke(Grid);
            }
            catch (NullReferenceException)
            {
                // Only a NullReferenceException inside the expression is turned into null. Other
                // exceptions propagate.
                return default;
            }
        }

        /// <summary>
        /// Verkrijg de waarde van de kolom voor de rij.
        /// </summary>
        public virtual string ColumnStyleValueFor(IGridRow<object> row)
        {
            // Total cells have no per-row style or CSS, so both of these always return null.
            return default;
        }

        /// <summary>
        /// Verkrijg de waarde van de kolom voor de rij.
        /// </summary>
        public virtual string ColumnCssValueFor(IGridRow<object> row)
        {
            return default;
        }
    }
}
