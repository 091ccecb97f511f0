/*
 * Builds equals or not-equals comparisons for an enum member. Each filter value string is parsed
 * by the TypeDescriptor converter for the member's type. This is the same flow as the boolean
 * filter.
 */
using System.ComponentModel;
using System.Linq.Expressions;

namespace Tallabex.Grid
{
    /// <summary>
    /// Filter voor Enum type.
    /// Filtert op:
    /// Equals         [ x => x.Value == value ]
    /// Not-Equals     [ x => x.Value != value ]
    /// </summary>
    public class EnumFilter : AGridFilter
    {
        protected override Expression Apply(Expression expression, string value)
        {
            // An empty value on a non-nullable enum member is handled by converting the member to
            // its Nullable<> form. The empty string can then convert to a null constant and match
            // rows where the value is missing.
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
                // Values that are not valid names or numbers for the enum, and other conversion
                // errors, give null. The base class ignores that value.
                return default;
            }
        }
    }
}
