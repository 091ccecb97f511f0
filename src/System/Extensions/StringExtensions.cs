namespace System.Extensions
{
    public static class StringExtensions
    {
        public static string EnsureEndsWith(this string text, char end, StringComparison comparison)
        {
            // The character is added only when the text does not already end with it.
            return text.EndsWith(end.ToString(), comparison) ? text : text + end;
        }
    }
}
