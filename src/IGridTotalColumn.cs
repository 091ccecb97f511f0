/*
 * One header or footer total cell: row index, hidden flag, rendered string.
 */
namespace Tallabex.Grid;

public interface IGridTotalColumn: IGridHtmlColumn
{
    int RowIndex { get; }

    bool IsHidden { get; set; }

    string ColumnValue();
}
