/*
 * Provides fluent extension methods that build and style grid columns; each one changes the column
 * passed in and returns it, so calls can be chained. The AddXxxProperty helpers all start from
 * AddProperty, which adds an encoded, centred column, titles it from the member and tags it with a
 * property-type attribute. Later calls then refine that column: IsNumber or Right replaces the
 * alignment class, and Formatted or RenderedAs sets how each cell is shown. Filter, sort, CSS,
 * style and attribute helpers change the column's own collections and delegates, and AsAttributes
 * reads part of that state back out for rendering.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using Tallabex.Models;

namespace Tallabex.Grid;

public static class GridColumnExtensions
{
    /// <summary>
    /// The order of the chain matters. Centered sets the default alignment class, and
    /// WithPropertyTypeOf writes the tallabexPropertyType attribute, which later calls such as
    /// IsNumber overwrite under the same key. When the expression is not a plain member access,
    /// GetPropertyTitle returns null and Titled turns that into "".
    /// </summary>
    public static IGridColumn<T, TProperty> AddProperty<T, TProperty>(
        this IGridColumnsOf<T> columns, Expression<Func<T, TProperty>> expression)
    {
        return columns.Add(expression)
            .Encoded(true)
            .Centered()
            .Titled(GetPropertyTitle(expression))
            .WithPropertyTypeOf<T, TProperty>();
    }

    public static IGridColumn<T, decimal> AddNumberProperty<T>(
        this IGridColumnsOf<T> columns,
        Expression<Func<T, decimal>> expression,
        int digits = 2) where T : class
    {
        // The expression is compiled once, here, so rendering each row only calls the delegate and
        // never compiles again. The nullable-bool and currency overloads do the same.
        var valueForAmount = expression.Compile();
        return columns.AddProperty(expression)
            .RenderedAs(m => Currency.ValueWithPrecision(valueForAmount(m), digits));
    }

    public static IGridColumn<T, decimal> AddCurrencyProperty<T>(
        this IGridColumnsOf<T> columns,
        Expression<Func<T, decimal>> expression,
        string currency,
        int digits = 2) where T : class
    {
        var valueForAmount = expression.Compile();
        // The currency code is fixed when the column is built, so every row shows the same
        // currency. The next overload reads the code from each row instead.
        return columns.AddProperty(expression)
            .RenderedAs(m => Models.Currency.Create(currency, valueForAmount(m), digits).ToString());
    }

    public static IGridColumn<T, decimal> AddCurrencyProperty<T>(
        this IGridColumnsOf<T> columns,
        Expression<Func<T, decimal>> expression,
        Expression<Func<T, string>> currencyExpression,
        int digits = 2) where T : class
    {
        var valueForAmount = expression.Compile();
        var currencyForAmount = currencyExpression.Compile();
        return columns.AddProperty(expression)
            .RenderedAs(m => Models.Currency.Create(currencyForAmount(m), valueForAmount(m), digits).ToString());
    }

    public static IGridColumn<T, DateTime> AddDateProperty<T>(
        this IGridColumnsOf<T> columns,
        Expression<Func<T, DateTime>> expression) where T : class
    {
        // This only forwards to AddDateTimeProperty with a date-only format, so the time part is
        // dropped from what is shown.
        return columns.AddDateTimeProperty(expression, "{0:yyyy-MM-dd}");
    }

    public static IGridColumn<T, DateTime?> AddDateProperty<T>(
        this IGridColumnsOf<T> columns,
        Expression<Func<T, DateTime?>> expression) where T : class
    {
        return columns.AddDateTimeProperty(expression, "{0:yyyy-MM-dd}");
    }

    public static IGridColumn<T, double> AddNumberProperty<T>(
        this IGridColumnsOf<T> columns,
        Expression<Func<T, double>> expression,
        string format = "{0:N2}") where T : class
    {
        // Right removes the "text-center" class that AddProperty added. IsNumber tags the column
        // as "number" whatever type TValue is.
        return columns.AddProperty(expression)
            .IsNumber()
            .Right()
            .Formatted(format);
    }

    public static IGridColumn<T, double?> AddNumberProperty<T>(
        this IGridColumnsOf<T> columns,
        Expression<Func<T, double?>> expression,
        string format = "{0:N2}") where T : class
    {
        return columns.AddProperty(expression)
            .IsNumber()
            .Right()
            .Formatted(format);
    }

   public static IGridColumn<T, bool> AddBooleanProperty<T>(
        this IGridColumnsOf<T> columns,
        Expression<Func<T, bool>> expression) where T : class
    {
        var valueFor = expression.Compile();
        return columns.AddProperty(expression)
            .RenderedAs(model => valueFor(model) ? "Yes" : "No");
    }

    public static IGridColumn<T, bool?> AddBooleanProperty<T>(
        this IGridColumnsOf<T> columns,
        Expression<Func<T, bool?>> expression) where T : class
    {
        var valueFor = expression.Compile();
        return columns.AddProperty(expression)
            .RenderedAs(model => !valueFor(model).HasValue ? "" : valueFor(model) == false ? "No" : "Yes");
    }

    public static IGridColumn<T, DateTime> AddDateTimeProperty<T>(
        this IGridColumnsOf<T> columns,
        Expression<Func<T, DateTime>> expression,
        string format = "{0:yyyy-MM-dd HH:mm:ss}") where T : class
    {
        // Format is a composite format string with one placeholder. With the default, a value of 5
        // March 2024 at 14:07:09 reads "2024-03-05 14:07:09".
        return columns.AddProperty(expression)
            .Formatted(format);
    }

    public static IGridColumn<T, DateTime?> AddDateTimeProperty<T>(
        this IGridColumnsOf<T> columns,
        Expression<Func<T, DateTime?>> expression,
        string format = "{0:yyyy-MM-dd HH:mm:ss}") where T : class
    {
        return columns.AddProperty(expression)
            .Formatted(format);
    }

    public static IGridColumn<T, TValue> RenderedAs<T, TValue>(
        this IGridColumn<T, TValue> column,
        Func<T, int, object> value)
    {
        // The delegate gets the row and its index. It replaces any renderer set earlier, so only
        // the last RenderedAs call takes effect.
        column.RenderValue = value;
        return column;
    }

    public static IGridColumn<T, TValue> RenderedAs<T, TValue>(
        this IGridColumn<T, TValue> column,
        Func<T, object> value)
    {
        // Wraps the one-argument delegate so it fits the two-argument RenderValue, and the row
        // index is ignored.
        column.RenderValue = (t, i) => value(t);
        return column;
    }

    public static IGridColumn<T, TValue> UsingFilterOptions<T, TValue>(
        this IGridColumn<T, TValue> column,
        IEnumerable<SelectListItem> options = null)
    {
        // "equals" is filled in only when no default method is set, so a method chosen earlier
        // through UsingDefaultFilterMethod is kept.
        if (string.IsNullOrEmpty(column.Filter.DefaultMethod))
        {
            column.Filter.DefaultMethod = "equals";
        }

        // `??=` turns filtering on only when IsEnabled is still null, so an explicit
        // Filterable(false) made earlier stays off.
        column.Filter.IsEnabled ??= true;
        // When options is given, it is used as it is. Otherwise the list starts with a blank item,
        // followed by the distinct non-null values of the column from the grid source as strings,
        // ordered by the column. For example, the values "B", "A", "A" and null give a blank item,
        // then "A", then "B".
        column.Filter.Options = (options ?? new[]
        {
            new SelectListItem() // null selection
        }.Concat(column.Grid.Source
            .OrderBy(column.Expression)
            .Select(column.Expression)
            .Distinct()
            .ToArray()
            .Where(value => value != null)
            .Select(value => value.ToString())
            .Select(value => new SelectListItem()
            {
                Value = value,
                Text = value,
            }).ToArray())).ToList();

        return column;
    }

    public static IGridColumn<T, TValue> UsingDefaultFilterMethod<T, TValue>(
        this IGridColumn<T, TValue> column,
        string method = "equals")
    {
        // This always replaces the default method, unlike UsingFilterOptions, which only fills it
        // in when it is empty.
        column.Filter.DefaultMethod = method;
        column.Filter.IsEnabled ??= true;

        return column;
    }

    public static IGridColumn<T, TValue> Filterable<T, TValue>(
        this IGridColumn<T, TValue> column,
        Action<IGridColumnFilter<T, TValue>> configure)
    {
        var filter = column.Filter;

        // Filtering is switched on before configure runs, so the callback can still turn it off
        // again.
        filter.IsEnabled ??= true;

        configure(column.Filter);

        return column;
    }

    public static IGridColumn<T, TValue> Filterable<T, TValue>(
        this IGridColumn<T, TValue> column, GridFilterCase filterCase)
    {
        column.Filter.IsEnabled ??= true;
        column.Filter.Case = filterCase;

        return column;
    }

    public static IGridColumn<T, TValue> Filterable<T, TValue>(
        this IGridColumn<T, TValue> column, bool isFilterable)
    {
        // This sets IsEnabled outright, so it overrides the `??=` defaults used by the other
        // Filterable overloads no matter the call order.
        column.Filter.IsEnabled = isFilterable;
        return column;
    }

    public static IGridColumn<T, TValue> Filterable<T, TValue>(
        this IGridColumn<T, TValue> column, GridFilterType type)
    {
        column.Filter.IsEnabled ??= true;
        column.Filter.Type = type;

        return column;
    }

    public static IGridColumn<T, TValue> Filterable<T, TValue>(
        this IGridColumn<T, TValue> column, string filterName)
    {
        column.Filter.IsEnabled ??= true;
        column.Filter.Name = filterName;

        return column;
    }

    public static IGridColumn<T, TValue> Sortable<T, TValue>(this IGridColumn<T, TValue> column,
        GridSortOrder firstOrder)
    {
        column.Sort.FirstOrder = firstOrder;
        // Like filtering, sorting is enabled only when it was left unset. Sortable(false) called
        // earlier keeps it off.
        column.Sort.IsEnabled ??= true;
        return column;
    }

    public static IGridColumn<T, TValue> Sortable<T, TValue>(this IGridColumn<T, TValue> column, bool isSortable)
    {
        column.Sort.IsEnabled = isSortable;
        return column;
    }

    public static IGridColumn<T, TValue> Encoded<T, TValue>(this IGridColumn<T, TValue> column, bool isEncoded)
    {
        column.IsEncoded = isEncoded;
        return column;
    }

    public static IGridColumn<T, TValue> Formatted<T, TValue>(this IGridColumn<T, TValue> column, string format)
    {
        column.Format = format;
        return column;
    }

    public static IGridColumn<T, TValue> Attributed<T, TValue>(this IGridColumn<T, TValue> column, object htmlAttributes)
    {
        // Every public property of the given object, usually an anonymous object, becomes an
        // attribute, with its name as the key as written. An existing key is overwritten, so new {
        // colspan = 2 } replaces any earlier colspan.
        foreach (var pair in htmlAttributes
            .GetType()
            .GetProperties()
            .Select(s => new KeyValuePair<string, object>(s.Name, s.GetValue(htmlAttributes, null)))
            .ToArray())
        {
            column.Attributes[pair.Key] = pair.Value;
        }

        return column;
    }

    public static IGridColumn<T, TValue> Titled<T, TValue>(this IGridColumn<T, TValue> column, object title)
    {
        // A null title is stored as "" instead of null.
        column.Title = title ?? "";
        return column;
    }

    public static IGridColumn<T, TValue> Named<T, TValue>(this IGridColumn<T, TValue> column, string name)
    {
        column.Name = name;
        return column;
    }

    public static IGridColumn<T, TValue> AppendCss<T, TValue>(this IGridColumn<T, TValue> column, string css)
    {
        column.CssClasses.Add(css);
        return column;
    }

    public static IGridColumn<T, TValue> Css<T, TValue>(this IGridColumn<T, TValue> column, string css)
    {
        // All classes are cleared first, which also removes the alignment class set by
        // AddProperty, Left, Right or Centered.
        column.CssClasses.Clear();
        column.CssClasses.Add(css);
        return column;
    }

    public static IGridColumn<T, TValue> BackgroundColor<T, TValue>(
        this IGridColumn<T, TValue> column,
        Func<string> action)
    {
        // The delegate is called once, when the column is built, so every cell gets the same
        // colour. A null or empty result leaves the column unchanged.
        var color = action();

        if (!string.IsNullOrEmpty(color))
        {
            // Only earlier background-color entries are dropped, so calling this again replaces
            // the colour instead of stacking a second one.
            column.HtmlStyles.ClearWhen(s => s.StartsWith("background-color"));
            column.HtmlStyles.Add($"background-color: {color};");
            column.Attributed(new { BackgroundColor = color });
        }

        return column;
    }

    public static IGridColumn<T, TValue> BackgroundColor<T, TValue>(
        this IGridColumn<T, TValue> column,
        Func<T, int, string> value)
    {
        // The colour is worked out for each row. This replaces HtmlStylesValue outright, so Style,
        // the per-row TextColor and this overload overwrite one another, and the last one called
        // wins. A blank colour gives an empty style.
        column.HtmlStylesValue = (r, i) =>
        {
            var color = value(r, i);

            if (!string.IsNullOrWhiteSpace(color))
            {
                return "background-color: " + color + ";";
            }

            return string.Empty;
        };

        return column;
    }

    public static IGridColumn<T, TValue> Css<T, TValue>(
        this IGridColumn<T, TValue> column,
        Func<T, int, string> value)
    {
        // Stores a per-row class delegate, separate from the fixed CssClasses collection.
        column.CssClassesValue = value;
        return column;
    }

    public static IGridColumn<T, TValue> Style<T, TValue>(
        this IGridColumn<T, TValue> column,
        Func<T, int, string> value)
    {
        column.HtmlStylesValue = value;
        return column;
    }

    public static IGridColumn<T, TValue> TextColor<T, TValue>(
        this IGridColumn<T, TValue> column,
        Func<string> action)
    {
        var color = action();

        if (!string.IsNullOrEmpty(color))
        {
            // "background-color" does not start with "color", so an existing background colour
            // survives this filter. Only earlier text colours are removed.
            column.HtmlStyles.ClearWhen(s => s.StartsWith("color"));
            column.HtmlStyles.Add($"color: {color};");
            column.Attributed(new { TextColor = color });
        }

        return column;
    }

    public static IGridColumn<T, TValue> ColStyle<T, TValue>(
        this IGridColumn<T, TValue> column,
        Action<StyleMapper> action)
    {
        // The action gets the column's own style collection, so whatever it changes applies to the
        // column directly.
        action(column.HtmlStyles);
        return column;
    }

    public static IGridColumn<T, TValue> TextColor<T, TValue>(
        this IGridColumn<T, TValue> column,
        Func<T, int, string> value)
    {
        column.HtmlStylesValue = (r, i) =>
        {
            var color = value(r, i);

            if (!string.IsNullOrWhiteSpace(color))
            {
                return "color: " + color + ";";
            }

            return string.Empty;
        };

        return column;
    }

    public static IGridColumn<T, TValue> Hidden<T, TValue>(this IGridColumn<T, TValue> column, bool hidden = true)
    {
        column.IsHidden = hidden;
        return column;
    }

    public static IGridColumn<T, TValue> UsingFooter<T, TValue>(
        this IGridColumn<T, TValue> column,
        Func<IGrid<T>, object> value)
    {
        // The delegate receives the whole grid instead of a row, so a footer can be worked out
        // from all the data.
        column.FooterValue = t => value(t);
        return column;
    }

    public static IGridColumn<T, TValue> UsingHeader<T, TValue>(
        this IGridColumn<T, TValue> column,
        Func<IGrid<T>, object> value)
    {
        column.HeaderValue = t => value(t);
        return column;
    }

    public static IGridColumn<T, TValue> Width<T, TValue>(this IGridColumn<T, TValue> column, int px)
    {
        // This adds one entry that sets width, min-width and max-width to the same value, which
        // fixes the column at that width. No earlier width entry is removed here.
        column.HtmlStyles.Add($"width:{px}px; min-width:{px}px; max-width:{px}px");
        return column;
    }

    public static IGridColumn<T, TValue> MinWidth<T, TValue>(this IGridColumn<T, TValue> column, int px)
    {
        column.HtmlStyles.Add($"min-width:{px}px");
        return column;
    }

    public static IGridColumn<T, TValue> MaxWidth<T, TValue>(this IGridColumn<T, TValue> column, int px)
    {
        column.HtmlStyles.Add($"max-width:{px}px");
        return column;
    }

    public static IGridColumn<T, TValue> Left<T, TValue>(this IGridColumn<T, TValue> column)
    {
        // Any existing class starting with "text-" is removed first, so a column keeps only one
        // alignment class.
        column.CssClasses.ClearWhen(s => s.StartsWith("text-"));
        column.CssClasses.Add("text-left");
        return column;
    }

    public static IGridColumn<T, TValue> Right<T, TValue>(this IGridColumn<T, TValue> column)
    {
        column.CssClasses.ClearWhen(s => s.StartsWith("text-"));
        column.CssClasses.Add("text-right");
        return column;
    }

    public static IGridColumn<T, TValue> Centered<T, TValue>(this IGridColumn<T, TValue> column)
    {
        column.CssClasses.ClearWhen(s => s.StartsWith("text-"));
        column.CssClasses.Add("text-center");
        return column;
    }

    public static IGridColumn<T, TValue> ColSpan<T, TValue>(this IGridColumn<T, TValue> column, int colSpan)
    {
        // Goes through Attributed, so a later ColSpan replaces the earlier "colspan" value.
        // AsAttributes copies this key across.
        column.Attributed(new {colspan = colSpan});
        return column;
    }

    public static IGridTotalColumn<T> ColSpan<T>(this IGridTotalColumn<T> column, int colSpan)
    {
        column.Attributed(new {colspan = colSpan});
        return column;
    }

    public static IGridTotalColumn<T> Right<T>(this IGridTotalColumn<T> column)
    {
        column.CssClasses.ClearWhen(s => s.StartsWith("text-"));
        column.CssClasses.Add("text-right");
        return column;
    }

    public static IGridTotalColumn<T> Width<T>(this IGridTotalColumn<T> column, int px)
    {
        column.HtmlStyles.Add($"width:{px}px; min-width:{px}px; max-width:{px}px");
        return column;
    }

    public static IGridColumn<T, TValue> IsNumber<T, TValue>(this IGridColumn<T, TValue> column)
    {
        // Passing typeof(int) tags the column as "number" whatever TValue is. The call overwrites
        // the attribute that AddProperty wrote.
        column.WithPropertyTypeOf<T, TValue>(typeof(int));
        return column;
    }

    public static IGridColumn<T, TValue> IsText<T, TValue>(this IGridColumn<T, TValue> column)
    {
        column.WithPropertyTypeOf<T, TValue>(typeof(string));
        return column;
    }

    public static IGridTotalColumn<T> Attributed<T>(this IGridTotalColumn<T> column, object htmlAttributes)
    {
        foreach (var pair in htmlAttributes
            .GetType()
            .GetProperties()
            .Select(s => new KeyValuePair<string, object>(s.Name, s.GetValue(htmlAttributes, null)))
            .ToArray())
        {
            column.Attributes[pair.Key] = pair.Value;
        }

        return column;
    }

    public static IGridColumn<T, TValue> WithPropertyTypeOf<T, TValue>(
        this IGridColumn<T, TValue> column,
        Type propertyType = null)
    {
        // With no type given, the type comes from TValue with Nullable unwrapped, so DateTime?
        // gives "date". A type that is passed in is mapped without unwrapping.
        column.Attributed(new
        {
            tallabexPropertyType = propertyType is not null
                ? GetFieldTypeFor(propertyType)
                : GetFieldTypeFor<TValue>()
        });
        return column;
    }

    public static GridAttributes AsAttributes(this IGridColumn column)
    {
        var attributes = new GridAttributes();

        // Only class, style and, when present, colspan are carried over. Other entries in
        // column.Attributes, such as tallabexPropertyType, are left out.
        attributes["class"] = column.CssClasses.Build();
        attributes["style"] = column.HtmlStyles.Build();

        if (column.Attributes.ContainsKey("colspan"))
        {
            attributes["colspan"] = column.Attributes["colspan"];
        }

        return attributes;
    }

    public static string GetPropertyTitle<TModel, TProperty>(Expression<Func<TModel, TProperty>> property)
    {
        // Only a body that is a plain member access gets a title. Anything else, such as a method
        // call or an arithmetic expression, makes the method return null.
        var expression = property.Body as MemberExpression;

        if (expression is null)
        {
            return null;
        }

        // A DisplayAttribute, looked up with inherit set to true, takes priority. Its Name is
        // returned as it is, even when that Name is null.
        var attributes = expression.Member.GetCustomAttributes(typeof(DisplayAttribute), true);

        if (attributes.Length > 0)
        {
            return ((DisplayAttribute)attributes.First()).Name;
        }

            // Puts a space before each capital letter that does not start a word, so "CreatedAt"
            // becomes "Created At" and "HTMLCode" becomes "H T M L Code".
            return Regex.Replace(expression.Member.Name, @"(\B[A-Z])", " $1");
    }

    private static string GetFieldTypeFor<TProperty>()
    {
        var type = Nullable.GetUnderlyingType(typeof(TProperty)) ?? typeof(TProperty);
        return GetFieldTypeFor(type);
    }

    private static string GetFieldTypeFor(Type type)
    {
        // Enums have to be checked before GetTypeCode, because that call reports an enum's
        // underlying integer type, and the enum would otherwise be mapped to "number".
        if (type.IsEnum)
        {
            return "enum";
        }

        var typeCode = Type.GetTypeCode(type);

        string result;

        switch (typeCode)
        {
            case TypeCode.SByte:
            case TypeCode.Byte:
            case TypeCode.Int16:
            case TypeCode.UInt16:
            case TypeCode.Int32:
            case TypeCode.UInt32:
            case TypeCode.Int64:
            case TypeCode.UInt64:
            case TypeCode.Single:
            case TypeCode.Double:
            case TypeCode.Decimal:
                result = "number";
                break;
            case TypeCode.String:
                result = "text";
                break;
            case TypeCode.DateTime:
                result = "date";
                break;
            case TypeCode.Boolean:
                result = "boolean";
                break;
            // Types not listed above, such as Char, Object or Guid, are tagged with an empty
            // string.
            default:
                result = string.Empty;
                break;
        }

        return result;
    }
}
