/*
 * Saved, titled filter set for one list, with a favorite flag and custom filter items that default
 * to an empty list.
 */
using System.Collections.Generic;

namespace GalmeRo.Common.Filters.Models.Filters;

public sealed class StoredFilterSetModel
{
    public long? Id { get; init; }

    public string Title { get; init; }

    public string ListName { get; init; }

    public bool IsFavorite { get; init; }

    public List<CustomFilterItem> CustomFilters { get; init; } = new();
}
