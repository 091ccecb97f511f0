namespace Tallabex.Grid;

/// <summary>
/// A read-only view of the cells of one total row.
/// </summary>
public interface IGridTotalColumns<out T> : IEnumerable<T>
{
}
