/*
 * Paging request with a 1-based page and a size; Skip and Take derive query offsets, e.g. page 3
 * with size 20 skips 40 and takes 20.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.Filters.Models.Paging;

public class ListPagingModel
{
    public int Page { get; init; }

    public int Size { get; init; }

    public int Skip => (Page - 1) * Size;

    public int Take => Size;

    public ListSortingModel Sorting { get; init; }

    public ListSortingModel[] Sorters { get; init; }
}

public sealed class ListSortingModel
{
    public string Field { get; init; }

    public SortType Dir { get; init; }
}
