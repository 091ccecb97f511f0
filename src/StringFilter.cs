using System.Linq.Expressions;

namespace Tallabex.Grid
{
    /// <summary>
    /// Filter for string types.
    /// Filters on:
    /// Equals         [ x => x.Value == value ]
    /// Not-Equals     [ x => x.Value != value ]
    /// Contains       [ x => x.Value != null &amp;&amp; x.Value.Contains(value) ]
    /// Starts-With    [ x => x.Value != null &amp;&amp; x.Value.StartsWith(value) ]
    /// Ends-With      [ x => x.Value != null &amp;&amp; x.Value.EndsWith(value) ]
    /// </summary>
    public class StringFilter : AGridFilter
    {
        protected override Expression Apply(Expression expression, string value)
        {
            var notNull = Expression.NotEqual(expression, Expression.Constant(null, typeof(string)));
            // Upper and Lower change both the text and the value; a null text stays null.
            var text = Case == GridFilterCase.Original
                ? expression
                : Expression.Condition(notNull,
                    Expression.Call(expression, Case == GridFilterCase.Upper ? nameof(string.ToUpper) : nameof(string.ToLower), null),
                    Expression.Constant(null, typeof(string)));
            var token = Expression.Constant(Case switch
            {
                GridFilterCase.Upper => value.ToUpper(),
                GridFilterCase.Lower => value.ToLower(),
                _ => value
            }, typeof(string));

            // Only these methods are handled. Any other Method gives null.
            return Method switch
            {
                "equals" => Expression.Equal(text, token),
                "not-equals" => Expression.NotEqual(text, token),
                "contains" => Expression.AndAlso(notNull, Expression.Call(text, nameof(string.Contains), null, token)),
                "starts-with" => Expression.AndAlso(notNull, Expression.Call(text, nameof(string.StartsWith), null, token)),
                "ends-with" => Expression.AndAlso(notNull, Expression.Call(text, nameof(string.EndsWith), null, token)),
                _ => default,
            };
        }
    }
}
