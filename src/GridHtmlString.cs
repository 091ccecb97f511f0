/*
 * Holds a string for output, and ToString returns it unchanged.
 */
using System.Text.Encodings.Web;

namespace Tallabex.Grid;

public class GridHtmlString
{
    private string Value { get; }

    public GridHtmlString(string value)
    {
        // Null is stored as "", so ToString never returns null.
        Value = value ?? "";
    }

    public override string ToString()
    {
        return Value;
    }
}
