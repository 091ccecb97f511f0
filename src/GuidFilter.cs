/*
 * Turns a grid filter value into a boolean LINQ expression over the given member, supporting only
 * the "equals" and "not-equals" methods; any other method or an unconvertible value yields null.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Text;
using Microsoft.Extensions.Primitives;

namespace Tallabex.Grid
{
    /// <summary>
    /// The default Guid filter class.
    /// </summary>
    public class GuidFilter : AGridFilter
    {
        #region Methods

        /// <summary>
        /// Apply the filter.
        /// </summary>
        /// <param name = "expression">The expression provider.</param>
        /// <param name = "value">The value to filter with.</param>
        /// <returns>A boolean expression.</returns>
        protected override System.Linq.Expressions.Expression Apply
        (
            System.Linq.Expressions.Expression expression,
            string value
        )
        {
            // Empty input on a non-nullable member widens the expression to its nullable type, so
            // the converter can turn the empty value into a null constant.
            if (String.IsNullOrEmpty(value) && Nullable.GetUnderlyingType(expression.Type) == null)
            {
                expression = Expression.Convert(expression, typeof(Nullable<>).MakeGenericType(expression.Type));
            }

            try
            {
                var val = TypeDescriptor.GetConverter(expression.Type).ConvertFrom(value);

                return Method switch
                {
                    "not-equals" => Expression.NotEqual(expression, Expression.Constant(val, expression.Type)),

                    "equals" => Expression.Equal(expression, Expression.Constant(val, expression.Type)),

                    _ => null
                };
            }
            catch
            {
                // Conversion failures, such as malformed text, return null just as an unknown
                // method does.
                return null;
            }
        }

        #endregion
    }
}
