/*
 * Text-case settings for filters; the JSON reader maps integers 0, 1, 2 in this order.
 */
namespace Tallabex.Grid
{
    public enum GridFilterCase
    {
        Original,

        Upper,

        Lower
    }
}
