/*
 * Reads the fast-filter item of a given element type and converts its text to the requested type:
 * enums by name, ignoring case, and other types through Convert.ChangeType.
 */
using System;
using System.Collections.Generic;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Specifications
{
    public static class CommonFilterExtesions
    {
        public static bool TryGetValue<Target>(this List<FastFilterItem> fastFilterItems, FilterElements elementType, out Target value)
        {
            // Find returns the first item with this element type, so any later duplicate is
            // ignored.
            var filterItem = fastFilterItems.Find(x => x.ElementType == elementType);
            if (filterItem != null && !string.IsNullOrEmpty(filterItem.Value))
            {
                if (typeof(Target).IsEnum)
                {
                    // Text that names no member, or that cannot be converted, throws here instead
                    // of returning false.
                    value = (Target)System.Enum.Parse(typeof(Target), filterItem.Value, true);
                }
                else
                {
                    value = (Target)Convert.ChangeType(filterItem.Value, typeof(Target));
                }
                return true;
            }
            // A missing item or empty text yields false with the type's default value.
            value = default;
            return false;
        }
    }
}
