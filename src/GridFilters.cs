/*
 * Maps a value type and a filter method such as "less-than" to the filter class that handles them,
 * then builds that filter with the query's values. The constructor registers defaults for strings,
 * the numeric types and DateTime, bool, enums and Guid, and Register and Unregister change that
 * table later. Create resolves a nullable type to its underlying type, an enum to the entry for
 * Enum, and a collection to an EnumerableFilter over its element's filter. OptionsFor supplies the
 * choices for bool and enum columns.
 */
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using Microsoft.Extensions.Primitives;
using Tallabex.Models;

namespace Tallabex.Grid
{
    /// <summary>
    /// The default filter registry: which filter a value type gets for each method.
    /// </summary>
    public class GridFilters : IGridFilters
    {
        private Dictionary<(Type Type, string Method), Type> Filters { get; }

        public Func<string> BooleanTrueOptionText { get; set; }

        public Func<string> BooleanFalseOptionText { get; set; }

        public Func<string> BooleanEmptyOptionText { get; set; }

        public GridFilters()
        {
            // The texts AddBooleanProperty shows.
            BooleanTrueOptionText = () => "Yes";
            BooleanFalseOptionText = () => "No";
            BooleanEmptyOptionText = () => "";
            Filters = new Dictionary<(Type Type, string Method), Type>();

            foreach (var method in new[] { "equals", "not-equals", "contains", "starts-with", "ends-with" })
            {
                Register(typeof(string), method, typeof(StringFilter));
            }

            // DateTime is listed with the numbers, so dates are compared with NumberFilter's six
            // methods.
            var numbers = new[]
            {
                typeof(sbyte), typeof(byte), typeof(short), typeof(ushort), typeof(int), typeof(uint), typeof(long),
                typeof(ulong), typeof(float), typeof(double), typeof(decimal), typeof(DateTime)
            };
            foreach (var type in numbers)
            {
                foreach (var method in new[] { "equals", "not-equals", "less-than", "greater-than", "less-than-or-equal", "greater-than-or-equal" })
                {
                    Register(type, method, typeof(NumberFilter));
                }
            }

            foreach (var method in new[] { "equals", "not-equals" })
            {
                Register(typeof(bool), method, typeof(BooleanFilter));
                // Every enum type falls back to the filter registered for Enum.
                Register(typeof(Enum), method, typeof(EnumFilter));
                Register(typeof(Guid), method, typeof(GuidFilter));
            }
        }

        public IGridFilter? Create(Type type, string method, StringValues values)
        {
            // For example, int? with less-than and "30" finds NumberFilter through int, and the
            // new filter gets that method and value.
            var filterType = FilterFor(type, method);

            // A collection that has no filter of its own filters on its elements, e.g. List<string>
            // with contains keeps the rows whose list holds a matching entry.
            if (filterType == null
                && new[] { type }.Concat(type.GetInterfaces())
                    .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>)) is Type enumerable
                && FilterFor(enumerable.GetGenericArguments()[0], method) is Type elementFilter)
            {
                filterType = typeof(EnumerableFilter<>).MakeGenericType(elementFilter);
            }

            if (filterType == null)
            {
                // With no filter here, GridColumnFilter leaves this condition out.
                return null;
            }

            // Every registered filter type needs a parameterless constructor.
            var filter = (IGridFilter)Activator.CreateInstance(filterType)!;
            filter.Method = method;
            filter.Values = values;
            return filter;
        }

        public void Register(Type type, string method, Type filter)
        {
            // Keys match exactly, method text included, so a later Register for the same pair
            // replaces the earlier filter. GridColumnFilter lowercases methods taken from the
            // query before it looks them up.
            Filters[(type, method)] = filter;
        }

        public void Unregister(Type type, string method)
        {
            Filters.Remove((type, method));
        }

        public IReadOnlyList<SelectListItem> OptionsFor<T, TValue>(IGridColumn<T, TValue> column)
        {
            var type = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);
            var options = new List<SelectListItem>();

            if (type == typeof(bool))
            {
                options.Add(new SelectListItem { Value = "", Text = BooleanEmptyOptionText() });
                options.Add(new SelectListItem { Value = "true", Text = BooleanTrueOptionText() });
                options.Add(new SelectListItem { Value = "false", Text = BooleanFalseOptionText() });
            }
            else if (type.IsEnum)
            {
                options.Add(new SelectListItem { Value = "", Text = "" });
                foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    // Value is the member name and Text is its Display name when one is given, so
                    // Team yields Red, Green and Blue after the empty option.
                    options.Add(new SelectListItem
                    {
                        Value = field.Name,
                        Text = field.GetCustomAttribute<DisplayAttribute>()?.Name ?? field.Name
                    });
                }
            }

            // Any other type gets an empty list.
            return options;
        }

        /// <summary>
        /// A nullable type looks up its underlying type.
        /// </summary>
        private Type? FilterFor(Type type, string method)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return Filters.GetValueOrDefault((type, method))
                ?? (type.IsEnum ? Filters.GetValueOrDefault((typeof(Enum), method)) : null);
        }
    }
}
