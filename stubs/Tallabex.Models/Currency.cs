// Stand-in for the maker's Tallabex.Models library: only the members this grid calls.
namespace Tallabex.Models;

/// <summary>
/// An amount in a currency, written with a fixed number of decimals.
/// </summary>
public class Currency
{
    public string Code { get; }

    public decimal Value { get; }

    public int Precision { get; }

    private Currency(string code, decimal value, int precision)
    {
        Code = code;
        Value = value;
        Precision = precision;
    }

    public static Currency Create(string code, decimal value, int precision)
    {
        return new Currency(code, value, precision);
    }

    /// <summary>
    /// The value rounded to the given decimals and written with exactly that many, e.g. 12.5 and 2
    /// give "12.50".
    /// </summary>
    public static string ValueWithPrecision(decimal value, int precision)
    {
        return Math.Round(value, precision).ToString("F" + precision);
    }

    public override string ToString()
    {
        return Code + " " + ValueWithPrecision(Value, Precision);
    }
}
