/*
 * Plain paging state for a grid, covering row and page totals, the current page, the window of
 * page links, page-size choices and display settings, all settable without checks.
 */
using System.Collections.Generic;

namespace Tallabex.Grid
{
    public record RemotePager : IGridPager
    {
        #region Props
        public int TotalPages { get; set; }
        public int TotalRows { get; set; }
        public int CurrentPage { get; set; }
        public int RowsPerPage { get; set; }
        public int FirstDisplayPage { get; set; }
        public int PagesToDisplay { get; set; }
        public bool ShowPageSizes { get; set; }
        /// <summary>
        /// Record equality compares this dictionary by reference, not by contents.
        /// </summary>
        public Dictionary<int, string> PageSizes { get; set; }
        public string CssClasses { get; set; }
        public string PartialViewName { get; set; }

        #endregion Props
    }
}
