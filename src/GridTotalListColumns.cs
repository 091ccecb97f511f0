/*
 * A list of total-column rows. It re-exposes its enumerator under the wider total-columns
 * enumerable interface that IListGridColumnsOf requires.
 */
namespace Tallabex.Grid
{
    public class GridTotalListColumns<T> : List<IGridTotalColumnsOf<T>>, IListGridColumnsOf<T> where T : class
    {
        IEnumerator<IGridTotalColumns<IGridTotalColumn<T>>> IEnumerable<IGridTotalColumns<IGridTotalColumn<T>>>.GetEnumerator()
        {
            return (IEnumerator<IGridTotalColumns<IGridTotalColumn<T>>>)GetEnumerator();
        }
    }
}
