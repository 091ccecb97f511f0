/*
 * Registry of filter types keyed by value type and method name that creates filter instances, plus
 * texts for boolean options and option lists for columns.
 */
using Microsoft.Extensions.Primitives;
using Tallabex.Models;

namespace Tallabex.Grid;

public interface IGridFilters
{
    IGridFilter Create(Type type, string method, StringValues values);

    void Register(Type type, string method, Type filter);

    void Unregister(Type type, string method);

    Func<string> BooleanTrueOptionText { get; set; }

    Func<string> BooleanFalseOptionText { get; set; }

    Func<string> BooleanEmptyOptionText { get; set; }

    IReadOnlyList<SelectListItem> OptionsFor<T, TValue>(IGridColumn<T, TValue> column);
}
