/*
 * Wraps a grid together with a partial view name, and the generic form re-declares Grid typed by
 * T.
 */
using Tallabex.Grid.Json;

namespace Tallabex.Grid;

[IHtmlGridConverter(typeof(HtmlGridJsonConverter))]
public interface IJsonGrid
{
    IGrid Grid { get; }
    string PartialViewName { get; set; }
}

public interface IJsonGrid<T> : IJsonGrid
{
    new IGrid<T> Grid { get; }
}
