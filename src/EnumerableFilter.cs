/*
 * Lets any element filter work on a collection member. Method, Values and Case are passed straight
 * through to an inner filter of type T. Apply builds the inner predicate against a parameter of
 * the element type and wraps it in Enumerable.Any.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace Tallabex.Grid
{
    /// <summary>
    /// Filter for Enumerables types.
    /// </summary>
    public class EnumerableFilter<T> : IGridFilter where T : IGridFilter
    {
        private T Filter { get; }

        public string Method { get => Filter.Method; set => Filter.Method = value; }

        public Microsoft.Extensions.Primitives.StringValues Values { get => Filter.Values; set => Filter.Values = value; }

        public GridFilterCase Case { get => Filter.Case; set => Filter.Case = value; }

        public EnumerableFilter()
        {
            // T is not constrained to have a parameterless constructor. Activator.CreateInstance
            // therefore throws at construction time if T lacks one.
            Filter =  Activator.CreateInstance<T>();
        }

        public Expression Apply(Expression expression)
        {
            if (GetFilterable(expression.Type) is Type filterable)
            {
                var entryX = Expression.Parameter(filterable, "x");
                var filter = Filter.Apply(entryX);
                if (filter != default)
                {
                    // This picks the two-parameter Any overload, Any(source, predicate), and
                    // closes it over the element type. For example, a List<string> member with
                    // "equals" and value a becomes Any(list, x => x == "a").
                    return Expression.Call(typeof(Enumerable)
                                                .GetMethods()
                                                .First(method => method.Name == "Any" && method.GetParameters().Length == 2)
                                                .MakeGenericMethod(filterable),
                                            expression,
                                            Expression.Lambda(filter, entryX));
                }
            }
            // Null means no filter. This happens when the member is not an IEnumerable<> or when
            // the inner filter produced nothing.
            return null;
        }

        private Type GetFilterable(Type type)
        {
            // The member's type is IEnumerable<> itself, so its type argument is the element type.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                return type.GetGenericArguments()[0];
            }

            // Otherwise the element type comes from the first IEnumerable<> interface the type
            // implements. A string member, for example, yields char.
            foreach (var interfaceType in type.GetInterfaces())
            {
                if (interfaceType.IsGenericType && interfaceType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                {
                    return interfaceType.GetGenericArguments()[0];
                }
            }

            return default;
        }
    }
}
