/*
 * HTML settings shared by data and total columns: CSS and style mappers, attributes, column span
 * indexes, per-row strings.
 */
namespace Tallabex.Grid;

public interface IGridHtmlColumn
{
    ClassMapper CssClasses { get; }

    StyleMapper HtmlStyles { get; }

    GridAttributes Attributes { get; set; }

    int StartColumnIndex { get; set; }

    int EndColumnIndex { get; set; }

    string ColumnStyleValueFor(IGridRow<object> row);

    string ColumnCssValueFor(IGridRow<object> row);
}
