/*
 * Untyped view of a grid: identifiers, URL and query values, processing and filter modes, columns,
 * rows, an optional pager, header and footer partial view names, attributes, and header and footer
 * total rows. The JSON converter in this document sets most of the settable members by property
 * name.
 */
using Microsoft.Extensions.Primitives;

namespace Tallabex.Grid;

public interface IGrid
{
        string RowKey { get; set; }

        string Url { get; set; }

        string Id { get; set; }

        string? Name { get; set; }

        string Title { get; set; }

        string EmptyText { get; set; }

        IDictionary<string, StringValues>? Query { get; set; }

        GridProcessingMode Mode { get; set; }

        IGridColumns<IGridColumn> Columns { get; }

        IGridRows<object> Rows { get; }

        IGridPager? Pager { get; }

        IServiceProvider ServiceProvider { get; set; }

        GridFilterMode FilterMode { get; set; }

        string? FooterPartialViewName { get; set; }

        string? HeaderPartialViewName { get; set; }

        GridAttributes Attributes { get; set; }

        IListGridColumns<IGridTotalColumns<IGridTotalColumn>> HeaderColumns { get; }

        IListGridColumns<IGridTotalColumns<IGridTotalColumn>> FooterColumns { get; }
}
