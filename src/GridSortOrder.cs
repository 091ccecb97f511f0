/*
 * Sort directions; the JSON reader casts firstOrder integers, 0 to Asc and 1 to Desc.
 */
namespace Tallabex.Grid;

public enum GridSortOrder
{
    Asc,

    Desc
}
