using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// A filter a user saved for one list under a title; Items hold its conditions.
/// </summary>
public class StoredFilterSet : IEntity
{
    /// <summary>
    /// For Entity Framework materialisation.
    /// </summary>
    private StoredFilterSet()
    {
    }

    public StoredFilterSet(StoredFilterSetModel model, string userId)
    {
        Items = [];
        Update(model, userId);
    }

    [Key]
    public long Id { get; private set; }

    public string ListName { get; private set; }

    public string Title { get; private set; }

    public bool IsFavorite { get; private set; }

    public string UserId { get; private set; }

    public List<StoredFilterSetItem> Items { get; private set; }

    public void ToggleFavoriteStatus(bool isFavorite)
    {
        IsFavorite = isFavorite;
    }

    /// <summary>
    /// Takes title, list, favourite flag and owner from the model and replaces the conditions with
    /// the model's custom filters.
    /// </summary>
    public void Update(StoredFilterSetModel model, string userId)
    {
        ListName = model.ListName;
        Title = model.Title;
        IsFavorite = model.IsFavorite;
        UserId = userId;

        Items.Clear();
        Items.AddRange(model.CustomFilters.Select(filter => new StoredFilterSetItem(filter)));
    }
}
