namespace GalmeRo.Common.ViewModels.Lists;

/// <summary>
/// Model for column that defines columns and has items
/// </summary>
/// <typeparam name="TItem">Type of items</typeparam>
public sealed class ListItemsResult<TItem> where TItem : class
{
    /// <summary>
    /// The int total is widened into the long Total property.
    /// </summary>
    public ListItemsResult(List<TItem> items, int total)
    {
        Items = items;
        Total = total;
    }

    public List<TItem> Items { get; set; }

    /// <summary>
    /// Total use is to build paginator
    /// </summary>
    public long Total { get; set; }
}
