/*
 * Filter kinds; the JSON reader casts integers 0 to 3 onto these in order.
 */
namespace Tallabex.Grid;

public enum GridFilterType
{
    Single,
            
    Double,

    Multi,

    Auto
}
