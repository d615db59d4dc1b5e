/*
 * Turns an IdpTemplate entity into a list row, copying its id, name, description and timestamps
 * and wrapping the access group in an AccessGroupInfo. The parameterless constructor leaves
 * everything at its defaults.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Idp.Entities;

namespace GalmeRo.Common.ViewModels.Lists;

[ColumnSettings(FilterElements.SearchTerm)]
public sealed class IdpTemplateListItem
{
    public IdpTemplateListItem() { }

    public IdpTemplateListItem(IdpTemplate idpTemplate)
    {
        Id = idpTemplate.Id;
        Name = idpTemplate.Name;
        Description = idpTemplate.Description;
        // The branch is chosen by AccessGroupId, but Id and Name are read from the AccessGroup
        // navigation, so that navigation must be loaded whenever the key has a value; with no key,
        // AccessGroup is null.
        AccessGroup = idpTemplate.AccessGroupId.HasValue
            ? new AccessGroupInfo(idpTemplate.AccessGroup.Id, idpTemplate.AccessGroup.Name)
            : null;
        CreatedOn = idpTemplate.CreatedOn;
        ModifiedOn = idpTemplate.ModifiedOn;
    }

    [ColumnDefinition(Frozen = true, Visible = false)]
    public long Id { get; set; }

    [ColumnDefinition(Frozen = true)]
    [ColumnSettings(false, false, HidingDisabled = true)]
    public string Name { get; set; }

    [ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenFirst)]
    public string Description { get; set; }

    [ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenSecond)]
    [ColumnSettings(FilterElements.AccessGroup)]
    public AccessGroupInfo AccessGroup { get; set; }

    [ColumnDefinition(Width = 150)]
    public DateTime CreatedOn { get; set; }

    [ColumnDefinition(Width = 150)]
    public DateTime? ModifiedOn { get; set; }

    [ColumnDefinition(Width = 100, MinWidth = 100, HeaderSort = false, Frozen = true)]
    [ColumnSettings(searchDisabled: true, sortingDisabled: true)]
    public string ServiceField { get; set; }
}
