using System.ComponentModel;
using System.Linq.Expressions;

namespace Tallabex.Grid
{
    /// <summary>
    /// Filter for number and date types.
    /// Filters on:
    /// Equals                 [ x => x.Value == value ]
    /// Not-Equals             [ x => x.Value != value ]
    /// Less-Than              [ x => x.Value &lt; value ]
    /// Greater-Than           [ x => x.Value &gt; value ]
    /// Less-Than-Or-Equal     [ x => x.Value &lt;= value ]
    /// Greater-Than-Or-Equal  [ x => x.Value &gt;= value ]
    /// </summary>
    public class NumberFilter : AGridFilter
    {
        protected override Expression Apply(Expression expression, string value)
        {
            // An empty value stands for null, which only a nullable type accepts, so the type is
            // widened to its nullable form first.
            if (string.IsNullOrEmpty(value) && Nullable.GetUnderlyingType(expression.Type) == default)
            {
                expression = Expression.Convert(expression, typeof(Nullable<>).MakeGenericType(expression.Type));
            }

            // Text the converter rejects throws and is caught below, so that value adds no
            // condition.
            try
            {
                var token = Expression.Constant(TypeDescriptor.GetConverter(expression.Type).ConvertFrom(value), expression.Type);
                // Any other Method gives null.
                return Method switch
                {
                    "equals" => Expression.Equal(expression, token),
                    "not-equals" => Expression.NotEqual(expression, token),
                    "less-than" => Expression.LessThan(expression, token),
                    "greater-than" => Expression.GreaterThan(expression, token),
                    "less-than-or-equal" => Expression.LessThanOrEqual(expression, token),
                    "greater-than-or-equal" => Expression.GreaterThanOrEqual(expression, token),
                    _ => default,
                };
            }
            catch
            {
                return default;
            }
        }
    }
}
