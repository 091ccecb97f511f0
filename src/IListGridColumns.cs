namespace Tallabex.Grid;

/// <summary>
/// A read-only view of the total rows of a header or footer.
/// </summary>
public interface IListGridColumns<out T> : IEnumerable<T>
{
}

/// <summary>
/// The typed total rows of a header or footer.
/// </summary>
public interface IListGridColumnsOf<T> : IList<IGridTotalColumnsOf<T>>, IListGridColumns<IGridTotalColumns<IGridTotalColumn<T>>>
{
}
