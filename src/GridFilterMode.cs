/*
 * Filter layouts; the JSON reader casts integers, so 0 is Row, 1 Excel, 2 Header.
 */
namespace Tallabex.Grid
{
    public enum GridFilterMode
    {
        Row,

        Excel,

        Header
    }
}
