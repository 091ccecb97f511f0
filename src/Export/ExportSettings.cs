/*
 * Holds export options for grids. Both constructors keep only titles that are not null, empty or
 * whitespace, in their given order; Landscape starts true and AdjustPagePercent starts at 100.
 */
namespace Tallabex.Grid.Export;

public class ExportSettings
{
    public ExportSettings(params string[] titles)
    {
        Titles = new List<string>();
        foreach (var title in titles)
        {
            if (!string.IsNullOrWhiteSpace(title))
            {
                Titles.Add(title);
            }
        }
    }

    public ExportSettings(bool split, params string[] titles) : this(titles)
    {
        Split = split;
    }

    public IList<string> Titles { get; set; }

    public bool Split { get; set; }

    public bool Landscape { get; set; } = true;

    public double AdjustPagePercent { get; set; } = 100d;

    public bool PageBreak { get; set; }
}
