/*
 * Defines the shared base for grid filters. Apply builds one predicate from each value in Values
 * by calling the subclass's per-value Apply, then chains the results into one expression. A value
 * whose per-value expression is null is dropped.
 */
using Microsoft.Extensions.Primitives;
using System.Linq.Expressions;

namespace Tallabex.Grid
{
    public abstract class AGridFilter : IGridFilter
    {
        public string Method { get; set; }

        public StringValues Values { get; set; }

        public GridFilterCase Case { get; set; }

        protected AGridFilter()
        {
            Case = GridFilterCase.Original;
        }

        public virtual Expression Apply(Expression expression)
        {
            Expression predicateBody = default;

            foreach (var value in Values)
            {
                var body = Apply(expression, value);
                if (body != null)
                {
                    // Values are joined with OR, except for "not-equals", which joins with AND.
                    // For example, the values a and b give x==a || x==b, or x!=a && x!=b. If there
                    // are no values, or every value yields null, the result is null.
                    predicateBody = predicateBody != null ? Method == "not-equals" ? Expression.AndAlso(predicateBody, body) : Expression.OrElse(predicateBody, body) : body;
                }
            }

            return predicateBody;
        }

        protected abstract Expression Apply(Expression expression, string value);
    }
}
