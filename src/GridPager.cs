using System.Text.Json.Serialization;

namespace Tallabex.Grid
{
    /// <summary>
    /// Pages the rows. The query's "{grid name}-page" and "{grid name}-rows" stand over the set
    /// values.
    /// </summary>
    public class GridPager<T> : IGridPager<T>
    {
        private int currentPage;

        private int rowsPerPage;

        [JsonIgnore]
        public IGrid<T> Grid { get; }

        public GridProcessorType ProcessorType { get; set; }

        public int TotalRows { get; set; }

        public int CurrentPage
        {
            get
            {
                var page = int.TryParse(GridQuery.Value(Grid, "page"), out var queryPage) ? queryPage : currentPage;
                // At most the last page when there are pages, and at least the first.
                return Math.Max(1, TotalPages > 0 ? Math.Min(page, TotalPages) : page);
            }
            set => currentPage = value;
        }

        public int RowsPerPage
        {
            get => int.TryParse(GridQuery.Value(Grid, "rows"), out var rows) && rows > 0 ? rows : rowsPerPage;
            set => rowsPerPage = value;
        }

        public int PagesToDisplay { get; set; }

        public bool ShowPageSizes { get; set; }

        public Dictionary<int, string>? PageSizes { get; set; }

        public string? CssClasses { get; set; }

        public string? PartialViewName { get; set; }

        public int TotalPages => RowsPerPage == 0 ? 0 : (TotalRows + RowsPerPage - 1) / RowsPerPage;

        /// <summary>
        /// The first of the page numbers shown, centred on the current page: with 10 pages and 5
        /// shown, page 6 gives 4.
        /// </summary>
        public int FirstDisplayPage => Math.Max(1, Math.Min(CurrentPage - PagesToDisplay / 2, TotalPages - PagesToDisplay + 1));

        public GridPager(IGrid<T> grid)
        {
            Grid = grid;
            ProcessorType = GridProcessorType.Post;
            CurrentPage = 1;
            RowsPerPage = 20;
            PagesToDisplay = 5;
            PageSizes = new Dictionary<int, string>();
        }

        public virtual IQueryable<T> Process(IQueryable<T> items)
        {
            TotalRows = items.Count();
            if (RowsPerPage == 0)
            {
                return items;
            }

            // Skip and Take need a fixed order.
            if (!GridQuery.IsOrdered(items))
            {
                items = items.OrderBy(_ => 0);
            }

            return items.Skip((CurrentPage - 1) * RowsPerPage).Take(RowsPerPage);
        }
    }
}
