/*
 * Builds equals or not-equals comparisons for a boolean member. It converts each filter value to
 * the member's type with the TypeDescriptor converter. It returns null for unknown methods and for
 * values that cannot be converted.
 */
using System.ComponentModel;
using System.Linq.Expressions;

namespace Tallabex.Grid
{
    /// <summary>
    /// Filter for boolean types.
    /// Filtert op:
    /// Equals         [ x => x.Value == value ]
    /// Not-Equals     [ x => x.Value != value ]
    /// </summary>
    public class BooleanFilter : AGridFilter
    {
        protected override Expression Apply(Expression expression, string value)
        {
            // An empty value on a non-nullable member first lifts the member to Nullable<bool>.
            // The nullable converter then turns the empty string into null, so the filter compares
            // against null.
            if (string.IsNullOrEmpty(value) && Nullable.GetUnderlyingType(expression.Type) == default)
            {
                expression = Expression.Convert(expression, typeof(Nullable<>).MakeGenericType(expression.Type));
            }

            try
            {
                var token = TypeDescriptor.GetConverter(expression.Type!).ConvertFrom(value)!;
                return Method switch
                {
                    "not-equals" => Expression.NotEqual(expression, Expression.Constant(token, expression.Type)),
                    "equals" => Expression.Equal(expression, Expression.Constant(token, expression.Type)),
                    _ => default,
                };
            }
            catch
            {
                // A value the converter rejects gives null. The base Apply then skips that value
                // instead of failing the whole filter.
                return default;
            }
        }
    }
}
