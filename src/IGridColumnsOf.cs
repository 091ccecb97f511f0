/*
 * Typed column list that also creates columns: Add and Insert return a new column, either untyped
 * as object or bound to a value expression.
 */
using System.Linq.Expressions;
using System.Text.Json.Serialization;

namespace Tallabex.Grid;

public interface IGridColumnsOf<T>: IList<IGridColumn<T>>, IGridColumns<IGridColumn<T>>
{
    [JsonIgnore]
    IGrid<T> Grid { get; set; }

    IGridColumn<T, object> Add();

    IGridColumn<T, TValue> Add<TValue>(Expression<Func<T, TValue>> expression);

    IGridColumn<T, object> Insert(int index);

    IGridColumn<T, TValue> Insert<TValue>(int index, Expression<Func<T, TValue>> expression);
}
