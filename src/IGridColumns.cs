namespace Tallabex.Grid;

/// <summary>
/// A read-only view of columns. Covariant, so typed columns can be seen as IGridColumn.
/// </summary>
public interface IGridColumns<out T> : IEnumerable<T>
{
}
