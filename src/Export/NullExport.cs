/*
 * An IExcelExport whose two methods both throw NotSupportedException instead of producing bytes.
 */
namespace Tallabex.Grid.Export;

public class NullExport : IExcelExport
{
    public byte[] ExportGrid(IGrid grid, ExportSettings settings)
    {
        throw new NotSupportedException();
    }

    public byte[] ExportGrids(IGrid[] grid, ExportSettings settings)
    {
        throw new NotSupportedException();
    }
}
