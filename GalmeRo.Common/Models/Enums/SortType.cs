/*
 * Sort direction, with Asc as 0 and Desc as 1.
 */
namespace GalmeRo.Common.Models.Enums;

public enum SortType
{
    Asc = 0,
    Desc = 1
}
