/*
 * Turns the query's sort text into an ordered list of columns with directions and applies it to
 * the rows. Definitions parses the query again on every call, both from Process and from the
 * indexer through which each column's GridColumnSort reads its Index and Order. Process lets the
 * first column order the rows with By, and each later column adds ThenBy.
 */
using System.Text.Json.Serialization;

namespace Tallabex.Grid
{
    /// <summary>
    /// The grid's sort, read from the query's "{grid name}-sort", e.g. "Age desc,Name".
    /// </summary>
    public class GridSort<T> : IGridSort<T> where T : class
    {
        [JsonIgnore]
        public IGrid<T> Grid { get; set; }

        public GridProcessorType ProcessorType { get; set; }

        /// <summary>
        /// With sort=Age desc,Name, Age gives (0, Desc), Name gives (1, Asc) and any other column
        /// gives null.
        /// </summary>
        public (int Index, GridSortOrder Order)? this[IGridColumn<T> column]
        {
            get
            {
                var definitions = Definitions();
                var index = definitions.FindIndex(definition => definition.Column == column);
                return index < 0 ? null : (index, definitions[index].Order);
            }
        }

        public GridSort(IGrid<T> grid)
        {
            Grid = grid;
            ProcessorType = GridProcessorType.Pre;
        }

        public IQueryable<T> Process(IQueryable<T> items)
        {
            var definitions = Definitions();
            if (definitions.Count == 0)
            {
                return items;
            }

            // The first column orders the rows, the rest break its ties in turn.
            items = definitions[0].Column.Sort!.By(items);
            foreach (var definition in definitions.Skip(1))
            {
                // The cast holds because By returned an ordered query.
                items = definition.Column.Sort!.ThenBy((IOrderedQueryable<T>)items);
            }

            return items;
        }

        /// <summary>
        /// The sortable columns the query names, in its order. A direction other than "desc" is
        /// ascending.
        /// </summary>
        private List<(IGridColumn<T> Column, GridSortOrder Order)> Definitions()
        {
            var definitions = new List<(IGridColumn<T> Column, GridSortOrder Order)>();
            // StringValues joins several sort values with commas, so sort=Age and sort=Name read
            // as Age,Name.
            foreach (var part in GridQuery.Value(Grid, "sort").ToString().Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                var words = part.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // Names that are unknown or not enabled for sorting are skipped, so they shift no
                // index.
                var column = Grid.Columns.FirstOrDefault(c => words.Length > 0
                    && string.Equals(c.Name, words[0], StringComparison.OrdinalIgnoreCase)
                    && c.Sort?.IsEnabled == true);
                if (column != null)
                {
                    // Age DESC sorts descending, while Age up, like plain Age, sorts ascending.
                    var descending = words.Length > 1 && words[1].Equals("desc", StringComparison.OrdinalIgnoreCase);
                    definitions.Add((column, descending ? GridSortOrder.Desc : GridSortOrder.Asc));
                }
            }

            return definitions;
        }
    }
}
