/*
 * Exposes audit log entries as result items that copy each entry's fields one-to-one. The base
 * class applies the per-user security filter when Query is called.
 */
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.Common.Models.CustomQueryModels;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.FeatureManagement;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal sealed class AuditCustomDataQuery : CustomDataQueryBase<AuditCustomQueryResultItem>
{
    public AuditCustomDataQuery(IFeatureManager featureManager) : base(featureManager)
    {
    }

    /// <summary>
    /// The copy is field-for-field with no computed values. A property added to
    /// AuditCustomQueryResultItem stays unset unless an assignment is added here. Nothing runs
    /// until the returned query is enumerated, and _dbContext must already be set through
    /// SetContext.
    /// </summary>
    protected override IQueryable<AuditCustomQueryResultItem> QueryInternal() => _dbContext
        .Set<Common.Models.Entities.AuditLog>()
        .Where(audit => audit != null)
        .Select(audit => new AuditCustomQueryResultItem
        {
            Id = audit.Id,
            User = audit.User,
            ActionTime = audit.ActionTime,
            Action = audit.Action,
            Section = audit.Section,
            ChangedObject = audit.ChangedObject,
            ChangedObjectName = audit.ChangedObjectName,
            UserIpAddress = audit.UserIpAddress,
            Comment = audit.Comment,
            DomainUserName = audit.DomainUserName,
            NameOfDomain = audit.NameOfDomain,
            EntityName = audit.EntityName,
            PropertyName = audit.PropertyName,
            OldValue = audit.OldValue,
            NewValue = audit.NewValue
        });
}
