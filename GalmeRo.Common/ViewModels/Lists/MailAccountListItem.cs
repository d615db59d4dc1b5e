/*
 * Builds a mail account list row from an account model plus its protocol settings, which is where
 * the multi-valued columns come from. Logins and Emails prefer the account's own value and fall
 * back to collecting one value per protocol, while MailServers always lists every protocol as host
 * and port. The access group is rebuilt from a separate id and name pair. MailAccountModel and
 * MailAccountProtocolModel are the input shapes declared alongside.
 */
using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Enums;
using GalmeRo.Workflows.Contracts.Models.Enums;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels.Lists;

[ColumnSettings(FilterElements.SearchTerm)]
public sealed class MailAccountListItem
{
    /// <summary>
    /// protocols is enumerated once for each list that draws on it, up to three times, so a
    /// deferred query would run again each time.
    /// </summary>
    public MailAccountListItem(MailAccountModel item, IEnumerable<MailAccountProtocolModel> protocols)
    {
        Id = item.Id;
        // The account's default flag is carried in the narrow DefaultMailAccountHeader column.
        DefaultMailAccountHeader = item.IsDefault;
        Name = item.Name;
        // A non-empty account Login gives a one-item list; null or empty falls back to every
        // protocol's Login in order, keeping nulls and duplicates, so two protocols that share a
        // login yield it twice.
        Logins = string.IsNullOrEmpty(item.Login)
            ? protocols
                .Select(p => p.Login)
                .ToList()
            : [item.Login];
        Emails = string.IsNullOrEmpty(item.Email)
            ? protocols
                .Select(p => p.Email)
                .ToList()
            : [item.Email];
        // string.Join over the host and port yields "host:port", so Host "mx" and Port 993 give
        // "mx:993", and a null Host gives ":993".
        MailServers = protocols
            .Select(p => string.Join(':', p.Host, p.Port))
            .ToList();
        AuthenticationType = item.AuthenticationType;
        Description = item.Description;
        // AccessGroup is null when there is no AccessGroupId; the name is taken as it stands and
        // may be null.
        AccessGroup = item.AccessGroupId.HasValue
            ? new AccessGroupInfo(item.AccessGroupId.Value, item.AccessGroupName)
            : null;
        CreatedOn = item.CreatedOn;
        ModifiedOn = item.ModifiedOn;
    }

    [ColumnDefinition(Visible = false)] [Required] public long Id { get; set; }

    [ColumnDefinition(HeaderSort = false, MinWidth = 30, Width = 30)]
    [ColumnSettings(searchDisabled: true, sortingDisabled: true)]
    public bool DefaultMailAccountHeader { get; set; }

    [ColumnDefinition(MinWidth = 150, Frozen = true)]
    [ColumnSettings(false, false, HidingDisabled = true)]
    public string Name { get; set; }

    [ColumnDefinition(HeaderSort = false, MinWidth = 150)]
    [ColumnSettings(false, false, HidingDisabled = true, SortingDisabled = true)]
    public List<string> Logins { get; set; }

    [ColumnDefinition(HeaderSort = false, MinWidth = 200)]
    [ColumnSettings(false, false, SortingDisabled = true)]
    public List<string> Emails { get; set; }

    [ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenSecond, HeaderSort = false, MinWidth = 150)]
    [ColumnSettings(false, false, SortingDisabled = true)]
    public List<string> MailServers { get; set; }

    [ColumnDefinition(MinWidth = 150)]
    [ColumnSettings(false, false)]
    public MailAuthenticationTypes AuthenticationType { get; set; }

    [ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenFirst, MinWidth = 150)]
    [ColumnSettings(false, false)]
    public string Description { get; set; }

    [ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenSecond, MinWidth = 150)]
    [ColumnSettings(FilterElements.AccessGroup)]
    public AccessGroupInfo AccessGroup { get; set; }

    [ColumnDefinition(MinWidth = 150)]
    [ColumnSettings(false, false)]
    public DateTime CreatedOn { get; set; }

    [ColumnDefinition(MinWidth = 150)]
    [ColumnSettings(false, false)]
    public DateTime? ModifiedOn { get; set; }

    [ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true)]
    [ColumnSettings(searchDisabled: true, sortingDisabled: true)]
    public string ServiceField { get; set; }
}

public sealed class MailAccountModel
{
    public long Id { get; set; }
    public string Name { get; set; }
    public string Login { get; set; }
    public string Email { get; set; }
    public MailAuthenticationTypes AuthenticationType { get; set; }
    public bool IsDefault { get; set; }
    public string Description { get; set; }
    public long? AccessGroupId { get; set; }
    public string AccessGroupName { get; set; }
    public DateTime CreatedOn { get; set; }
    public DateTime? ModifiedOn { get; set; }
}

public sealed class MailAccountProtocolModel
{
    public long MailAccountSettingsId { get; set; }
    public MailProtocols Protocol { get; set; }
    public string Login { get; set; }
    public string Email { get; set; }
    public string Host { get; set; }
    public int Port { get; set; }
}
