namespace Tallabex.Grid;

/// <summary>
/// A read-only view of rows. Covariant, so typed rows can be seen as rows of object.
/// </summary>
public interface IGridRows<out T> : IEnumerable<IGridRow<T>>
{
}
