using System.Linq.Expressions;
using System.Text.Json.Serialization;
using Microsoft.Extensions.DependencyInjection;
using Tallabex.Models;

namespace Tallabex.Grid
{
    /// <summary>
    /// The filter of one column. Its conditions come from the grid's query, as
    /// "{grid name}-{column name}-{method}=value", unless they are set.
    /// </summary>
    public class GridColumnFilter<T, TValue> : IGridColumnFilter<T, TValue> where T : class
    {
        private IGridFilter? first;

        private IGridFilter? second;

        private string? op;

        private IReadOnlyList<SelectListItem>? options;

        [JsonIgnore]
        public IGridColumn<T, TValue> Column { get; set; }

        public string? Name { get; set; }

        public bool? IsEnabled { get; set; }

        public string? DefaultMethod { get; set; }

        public GridFilterCase? Case { get; set; }

        public GridFilterType? Type { get; set; }

        public string? Operator
        {
            get => op ?? GridQuery.Value(Column.Grid, Column.Name + "-op");
            set => op = value;
        }

        public IGridFilter? First
        {
            get => first ?? QueryFilter(0);
            set => first = value;
        }

        public IGridFilter? Second
        {
            get => second ?? QueryFilter(1);
            set => second = value;
        }

        public IReadOnlyList<SelectListItem>? Options
        {
            get => options ?? Filters.OptionsFor(Column);
            set => options = value;
        }

        /// <summary>
        /// The filters registered with AddGrid, else the default ones.
        /// </summary>
        private IGridFilters Filters => Column.Grid.ServiceProvider?.GetService<IGridFilters>() ?? new GridFilters();

        public GridColumnFilter(IGridColumn<T, TValue> column)
        {
            Column = column;
        }

        public IQueryable<T> Apply(IQueryable<T> items)
        {
            // An object-valued column, as the JSON readers make, reads no model value: its rows
            // were filtered before they were written, so it is never filtered again.
            if (IsEnabled != true || typeof(TValue) == typeof(object))
            {
                return items;
            }

            var join = Operator?.ToLowerInvariant();
            var firstBody = Condition(First);
            var secondBody = join is "and" or "or" ? Condition(Second) : null;
            var body = firstBody == null ? secondBody
                : secondBody == null ? firstBody
                : join == "and" ? Expression.AndAlso(firstBody, secondBody) : Expression.OrElse(firstBody, secondBody);

            return body == null
                ? items
                : items.Where(Expression.Lambda<Func<T, bool>>(body, Column.Expression!.Parameters));
        }

        private Expression? Condition(IGridFilter? filter)
        {
            if (filter == null)
            {
                return null;
            }

            if (Case is GridFilterCase filterCase)
            {
                filter.Case = filterCase;
            }

            return filter.Apply(Column.Expression!.Body);
        }

        /// <summary>
        /// The column's first or second query key, other than its "-op" key, made into a filter.
        /// </summary>
        private IGridFilter? QueryFilter(int position)
        {
            var prefix = GridQuery.Prefix(Column.Grid) + Column.Name + "-";
            var key = Column.Grid.Query?.Keys
                .Where(k => k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                    && !k.Equals(prefix + "op", StringComparison.OrdinalIgnoreCase))
                .ElementAtOrDefault(position);

            return key == null
                ? null
                : Filters.Create(typeof(TValue), key.Substring(prefix.Length).ToLowerInvariant(), Column.Grid.Query![key]);
        }
    }
}
