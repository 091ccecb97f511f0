/*
 * Untyped column contract: name, title, format, hidden and encoded flags, per-row and header or
 * footer values, and untyped sort and filter views that the typed columns narrow.
 */
namespace Tallabex.Grid;

public interface IGridColumn: IGridHtmlColumn
{
    string? Name { get; set; }

    object? Title { get; set; }

    string? Format { get; set; }

    bool IsHidden { get; set; }

    bool IsEncoded { get; set; }

    object? ValueFor(IGridRow<object> row);

    object? ColumnValueFor(IGridRow<object> row);

    object? ColumnFooterValue();

    object? ColumnHeaderValue();

    bool HasHeader { get; }

    bool HasFooter { get; }

    IGridColumnSort? Sort { get; }

    IGridColumnFilter? Filter { get; }
}
