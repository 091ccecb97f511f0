/*
 * Declares export of one grid, or an array of grids, to bytes.
 */
namespace Tallabex.Grid.Export;

/// <summary>
/// エクセル出力用のクラスのインタフェース
/// </summary>
public interface IExcelExport
{
    byte[] ExportGrid(IGrid grid, ExportSettings settings);
    byte[] ExportGrids(IGrid[] grid, ExportSettings settings);
}
