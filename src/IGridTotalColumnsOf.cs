/*
 * Typed list of total columns with helpers that add or insert a column from a fixed string, empty
 * by default, or from a function of the grid, plus a Build step.
 */
using System.Text.Json.Serialization;

namespace Tallabex.Grid;

public interface IGridTotalColumnsOf<T>: IList<IGridTotalColumn<T>>, IGridTotalColumns<IGridTotalColumn<T>>
{
    [JsonIgnore]
    IGrid<T> Grid { get; }

    IGridTotalColumn<T> Add(string value = "");

    IGridTotalColumn<T> Add(Func<IGrid<T>, string> expression);

    IGridTotalColumn<T> Insert(int index);

    IGridTotalColumn<T> Insert(int index, Func<IGrid<T>, string> expression);

    void Build();
}
