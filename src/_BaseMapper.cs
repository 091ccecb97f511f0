/*
 * Shared base for mappers that keep a list of string-producing functions and turn them into text;
 * the extensions add, clear or conditionally remove entries while returning the concrete mapper
 * type for chaining.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tallabex.Grid
{
    public abstract class BaseMapper<T> where T : BaseMapper<T>
    {
        protected readonly Action<T> Builder;

        public abstract string Build();
        public readonly List<Func<string>> Items = new();

        public BaseMapper()
        {

        }

        public BaseMapper(Action<T> builder)
        {
            Builder = builder;
        }
    }

    public static class BaseBuilderExtensions
    {
        public static T Add<T>(this T m, string name) where T : BaseMapper<T>
        {
            m.Items.Add(() => name);
            return m;
        }

        public static T Clear<T>(this T m) where T : BaseMapper<T>
        {
            m.Items.Clear();
            return m;
        }

        public static T ClearWhen<T>(this T m, Func<string, bool> predicate) where T : BaseMapper<T>
        {
            // Iterates a copy so removing from Items doesn't break the enumeration, and evaluates
            // each item once to test it.
            foreach (var item in m.Items.ToList())
            {
                if (predicate(item()))
                {
                    m.Items.Remove(item);
                }
            };

            return m;
        }
    }


}
