namespace Tallabex.Grid
{
    public static class HtmlGridExtensions
    {
        /// <summary>
        /// Numbers the columns in order; a column spans its "colspan" attribute, else one. Columns
        /// A (colspan 2), B and C give A 0-1, B 2-2 and C 3-3.
        /// </summary>
        public static void AddColumnIndexes(this IEnumerable<IGridHtmlColumn> columns)
        {
            var index = 0;
            foreach (var column in columns)
            {
                column.StartColumnIndex = index;
                index += Convert.ToInt32(column.Attributes.GetOrDefault("colspan") ?? 1);
                column.EndColumnIndex = index - 1;
            }
        }

        /// <summary>
        /// Gives the rows nested grids: the function gets each row's model and index, and a null
        /// grid adds none.
        /// </summary>
        public static IJsonGrid<T> UsingRowGrid<T>(this IJsonGrid<T> grid, Func<T, int, IJsonGrid> rowGrid)
        {
            grid.Grid.Rows.RowGrids.Add(rowGrid);
            return grid;
        }

        /// <summary>
        /// A grid with no pager gets one, so its rows are paged.
        /// </summary>
        public static JsonGrid<T> ApplyDefaults<T>(this JsonGrid<T> grid)
        {
            if (grid.Grid.Pager == null)
            {
                grid.Grid.Pager = new GridPager<T>(grid.Grid);
                grid.Grid.Processors.Add(grid.Grid.Pager);
            }

            return grid;
        }
    }
}
