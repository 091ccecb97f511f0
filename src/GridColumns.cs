using System.Linq.Expressions;
using System.Text.Json.Serialization;

namespace Tallabex.Grid
{
    /// <summary>
    /// The grid columns
    /// </summary>
    public class GridColumns<T> : List<IGridColumn<T>>, IGridColumnsOf<T> where T : class
    {
        /// <summary>
        /// Kept out of JSON so only the column list is serialized, not the back-reference to the
        /// grid.
        /// </summary>
        [JsonIgnore]
        public IGrid<T> Grid { get; set; }

        /// <summary>
        /// The grid columns
        /// </summary>
        public GridColumns(IGrid<T> grid)
        {
            Grid = grid;
        }

        /// <summary>
        /// Adds the specified column to the grid.
        /// </summary>
        public virtual IGridColumn<T, object> Add()
        {
            // A column bound to no model property: every row shows an empty string.
            return Add<object>(_ => "");
        }

        /// <summary>
        /// Adds the specified column to the grid.
        /// </summary>
        /// <typeparam name="TValue">The type of the model's property being referenced in the lambda expression.</typeparam>
        /// <param name="expression">
        ///     An expression identifying the model property for which the column
        ///     should be added to the grid. This should be provided as a simple lambda expression such
        ///     as: <c>grid.Columns.Add(model => model.Id)</c>
        /// </param>
        public virtual IGridColumn<T, TValue> Add<TValue>(Expression<Func<T, TValue>> expression)
        {
            // Every column is also registered in Grid.Processors, and that happens only here and
            // in Insert.
            var column = new GridColumn<T, TValue>(Grid, expression);
            // Registration comes before the list change. A column removed from this list later
            // stays in Grid.Processors.
            Grid.Processors.Add(column);

            base.Add(column);
            return column;
        }


        /// <summary>
        /// Adds the specified column to the grid.
        /// </summary>
        public virtual IGridColumn<T, object> Insert(int index)
        {
            // Same empty-text column as Add(), placed at the given position.
            return Insert<object>(index, _ => "");
        }

        /// <summary>
        /// Adds the specified column to the grid.
        /// </summary>
        /// <typeparam name="TValue">The type of the model's property being referenced in the lambda expression.</typeparam>
        /// <param name="expression">
        ///     An expression identifying the model property for which the column
        ///     should be added to the grid. This should be provided as a simple lambda expression such
        ///     as: <c>grid.Columns.Add(model => model.Id)</c>
        /// </param>
        public virtual IGridColumn<T, TValue> Insert<TValue>(int index, Expression<Func<T, TValue>> expression)
        {
            var column = new GridColumn<T, TValue>(Grid, expression);
            Grid.Processors.Add(column);

            // Index must be 0..Count. Outside that range List.Insert throws, and the column is by
            // then already in Grid.Processors.
            base.Insert(index, column);
            return column;
        }
    }
}
