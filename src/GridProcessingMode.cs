/*
 * Processing modes; the JSON reader takes 0 or null as Automatic and 1 as Manual.
 */
namespace Tallabex.Grid
{
    public enum GridProcessingMode
    {
        Automatic,

        Manual
    }
}
