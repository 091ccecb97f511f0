// Stand-in for the maker's Tallabex.Models library: only the members this grid calls.
namespace Tallabex.Models;

/// <summary>
/// One option of a select list: the value sent back and the text shown.
/// </summary>
public class SelectListItem
{
    public string? Value { get; set; }

    public string? Text { get; set; }
}
