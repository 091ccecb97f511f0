/*
 * One row's model, index, key, attributes, nested grids, callback and flags; out T lets
 * reference-type rows pass as IGridRow<object>.
 */
namespace Tallabex.Grid;

public interface IGridRow<out T>
{
    T Model { get; }

    int Index { get; }

    string Key { get; }

    GridAttributes Attributes { get; set; }

    HashSet<IJsonGrid> Grids { get; set; }

    Func<Task> Callback { get; set; }

    bool IsLoading { get; set; }

    bool IsSelected { get; set; }
}
