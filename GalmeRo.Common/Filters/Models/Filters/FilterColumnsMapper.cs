/*
 * Builds a map from camel-cased property names to fast filter elements by reading
 * ColumnSettingsAttribute through reflection. A class-level attribute is added first under an
 * empty-string key, regardless of defaultSettings or an Undefined value. Property entries follow,
 * filtered by the default flag and by Undefined.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.Filters.Models.Filters;

public static class FilterColumnsMapper
{
    public static Dictionary<string, FilterElements> FastFiltersMapping(System.Type columnsProvider,
        bool defaultSettings = false)
    {
        var fastFilters = new Dictionary<string, FilterElements>();

        if (columnsProvider.GetCustomAttribute(typeof(ColumnSettingsAttribute)) is ColumnSettingsAttribute attribute)
        {
            fastFilters.Add("", attribute.FastFilter);
        }

        columnsProvider.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Select(p => new { property = p.Name, attr = p.GetCustomAttribute(typeof(ColumnSettingsAttribute), inherit: false) })
            .Where(p => p.attr != null)
            .ToList()
            .ForEach(p =>
            {
                var fastFilter = p.attr as ColumnSettingsAttribute;
                // This reduces to: include when defaultSettings is false, or when the attribute's
                // DefaultFastFilter is true.
                if ((defaultSettings && fastFilter.DefaultFastFilter) || defaultSettings == false)
                {
                    if (fastFilter.FastFilter is not FilterElements.Undefined)
                    {
                        // Property "TaskName" becomes key "taskName"; Dictionary.Add throws if a
                        // key is already present.
                        fastFilters.Add(
                            JsonNamingPolicy.CamelCase.ConvertName(p.property),
                            fastFilter.FastFilter);
                    }
                }
            });

        return fastFilters;
    }
}
