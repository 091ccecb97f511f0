/*
 * Builds an inline style string of prop:value pairs joined by "; ", with EnsureEndsWith applied
 * for ';' at the end.
 */
using System;
using System.Extensions;
using System.Linq;

namespace Tallabex.Grid
{
    public class StyleMapper : BaseMapper<StyleMapper>
    {
        public StyleMapper()
        {

        }

        public StyleMapper(Action<StyleMapper> builder) : base(builder)
        {

        }

        public static StyleMapper Create(Action<StyleMapper> builder)
        {
            return new StyleMapper(builder);
        }

        public StyleMapper Add(string prop, string value)
        {
            // Concatenation runs at build time, so a null prop or value yields text such as ":red"
            // that the null filter keeps.
            Items.Add(() => prop + ":" + value);
            return this;
        }

        public override string Build()
        {
            Builder?.Invoke(this);
            // Example: Add("color","red") then Add("top","0") join to "color:red; top:0" before
            // EnsureEndsWith.
            return string.Join("; ", Items.Select(i => i()).Where(w => w != null)).EnsureEndsWith(';', StringComparison.Ordinal);
        }

        public override string ToString()
        {
            return Build();
        }
    }
}
