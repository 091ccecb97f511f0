/*
 * Typed column contracts. IGridColumn<T> uses new to hide the untyped Sort and Filter with typed
 * ones; IGridColumn<T, TValue> adds a value expression and delegates for rendering, header,
 * footer, styles and CSS classes, and is itself a query processor.
 */
using System.Linq.Expressions;
using System.Text.Json.Serialization; 

namespace Tallabex.Grid;

public interface IGridColumn<T>: IGridColumn, IGridHtmlColumn
{
    [JsonIgnore]
    IGrid<T> Grid { get; }

    new IGridColumnSort<T>? Sort { get; }

    new IGridColumnFilter<T>? Filter { get; }
}

public interface IGridColumn<T, TValue>: IGridProcessor<T>, IGridColumn<T>, IGridColumn, IGridHtmlColumn
{
    Func<T, int, object> RenderValue { get; set; }

    Expression<Func<T, TValue>>? Expression { get; set; }

    new IGridColumnSort<T, TValue>? Sort { get; set; }

    new IGridColumnFilter<T, TValue>? Filter { get; set; }

    Func<IGrid<T>, object>? FooterValue { get; set; }

    Func<IGrid<T>, object>? HeaderValue { get; set; }

    Func<T, int, string>? HtmlStylesValue { get; set; }

    Func<T, int, string>? CssClassesValue { get; set; }
}
