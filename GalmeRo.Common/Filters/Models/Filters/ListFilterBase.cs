/*
 * Shared base for list filters, holding fast, custom and global filter lists, a list name and a
 * search term. The lists start empty, so callers can add to them without null checks.
 * UpdateAccessGroupFastFilterFromGlobalFilter copies the first global filter's value into the
 * access group fast filter, creating that filter when absent.
 */
using System.Collections.Generic;
using System.Linq;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.Filters.Models.Filters;

public abstract class ListFilterBase
{
    public List<FastFilterItem> FastFilters { get; init; } = new ();


    public List<CustomFilterItem> CustomFilters { get; init; } = new();


    public List<FastFilterItem> GlobalFilters { get; init; } = new ();


    public string ListName { get; init; }
    
    public string SearchTerm { get; init; }


    public void UpdateAccessGroupFastFilterFromGlobalFilter()
    {
        // With no global filters, the fast filters stay as they are.
        if (GlobalFilters.Count <= 0)
        {
            return;
        }

        var accessGroupFastFilter =
            FastFilters.FirstOrDefault(f => f.ElementType == FilterElements.AccessGroup);

        if (accessGroupFastFilter != null)
        {
            // Only the first matching fast filter and the first global filter are used; any
            // further entries are left alone.
            accessGroupFastFilter.Value = GlobalFilters.First().Value;
        }
        else
        {
            FastFilters.Add(new FastFilterItem
            {
                ElementType = FilterElements.AccessGroup,
                Value = GlobalFilters.First().Value,
            });
        }
    }
}
