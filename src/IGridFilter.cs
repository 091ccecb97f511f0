/*
 * One filter condition: method name, string values and case, applied to an expression.
 */
using Microsoft.Extensions.Primitives;
using System.Linq.Expressions;

namespace Tallabex.Grid;

public interface IGridFilter
{
    string Method { get; set; }

    StringValues Values { get; set; }

    GridFilterCase Case { get; set; }

    Expression? Apply(Expression expression);
}
