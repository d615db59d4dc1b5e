/*
 * Puts Period and QueueItemUpdatePeriod into one group. Periods is a writable static field.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.Constants;

public static class FilterElementsGroup
{
    public static FilterElements[] Periods = [FilterElements.Period, FilterElements.QueueItemUpdatePeriod];
}
