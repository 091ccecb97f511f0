/*
 * Builds a space-separated class string from deferred string producers, which are only evaluated
 * at build time after the optional builder callback has run.
 */
using System;
using System.Linq;

namespace Tallabex.Grid
{
    public class ClassMapper : BaseMapper<ClassMapper>
    {

        public ClassMapper()
        {

        }

        public ClassMapper(Action<ClassMapper> builder) : base(builder)
        {

        }

        public static ClassMapper Create(Action<ClassMapper> builder)
        {
            return new ClassMapper(builder);
        }

        public override string Build()
        {
            Builder?.Invoke(this);
            // Example: items yielding "a", null and "b" give "a b", because null results are
            // dropped before joining.
            return string.Join(" ", Items.Select(i => i()).Where(w => w != null));
        }

        public override string ToString()
        {
            return Build();
        }
    }

}
