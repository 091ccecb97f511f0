/*
 * Paging state: TotalPages and FirstDisplayPage are read-only, while totals, current page, page
 * size, visible page count and page-size choices are settable.
 */
namespace Tallabex.Grid;

public interface IGridPager
{
    int TotalPages { get; }

    int TotalRows { get; set; }

    int CurrentPage { get; set; }

    int RowsPerPage { get; set; }

    int FirstDisplayPage { get; }

    int PagesToDisplay { get; set; }

    bool ShowPageSizes { get; set; }

    Dictionary<int, string>? PageSizes { get; set; }

    string? CssClasses { get; set; }

    string? PartialViewName { get; set; }
}
