/*
 * Runs before EF Core saves, on both the synchronous and asynchronous paths, and turns each added,
 * modified or deleted tracked entity into AuditRecord rows for the context's IAuditService.
 * WriteAuditAsync picks the entries that pass ShouldAudit. CreateAuditEntries decides whether an
 * entity gets one record or one per changed property. BuildAuditRecord or BuildSettingAuditRecord
 * then fill each record using GetIdNameValues, GetValueAsString, MapAction, MapSection and
 * BuildComment. The instance lists name the entity types, properties and values to skip, and the
 * entity name "AnyMasterEntity" applies a rule to every type. The _isSaving flag makes any save
 * that starts during an audit write on this instance return without auditing.
 */
using System.Collections;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using GalmeRo.BusinessLogic.Abstractions.Models.Audit;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Common;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Idp.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.IDP.Core.Models.Entities;
using GalmeRo.Infrastructure.Data;
using GalmeRo.NuGetServer.Core.Entities;
using GalmeRo.Workflows.Core.Data.Models;

namespace GalmeRo.Infrastructure.EntityFramework.Interceptors;

/// <summary>
///     Detailed audit interceptor
/// </summary>
public sealed class DetailedAuditInterceptor : SaveChangesInterceptor
{
    /// <summary>
    ///     Entities that will be ignored
    /// </summary>
    private readonly List<string> ENTITIES_TO_IGNORE =
    [
        nameof(AuditLog),
        nameof(WorkItemLog),
        nameof(WorkflowLog),
        nameof(AuditLog),
        // Nuget Ignores
        nameof(ConnectedHost),
        nameof(NugetFile),
        nameof(NugetTargetFramework),
        nameof(NugetPackageType),
        nameof(NugetPackageDependency),
        nameof(NugetAuthor),
        nameof(NugetTag),
        nameof(NugetLicense)
    ];

    /// <summary>
    ///     Property changes that will be ignored
    /// </summary>
    private readonly List<(string, string)> PROPERTIES_TO_IGNORE =
    [
        ("AnyMasterEntity", nameof(IAuditableEntity.ModifiedOn)),
        ("AnyMasterEntity", nameof(IAuditableEntity.ModifiedBy)),
        ("AnyMasterEntity", nameof(IAnyMasterEntity.ConcurrencyStamp))
    ];

    /// <summary>
    ///     Property values that will be ignored
    /// </summary>
    private readonly List<(string, string)> VALUES_TO_IGNORE =
    [
        (nameof(WorkflowSchema), nameof(WorkflowSchema.Schema)),
        (nameof(IdpTemplateSample), nameof(IdpTemplateSample.TemplateString)),
        (nameof(WorkItem), nameof(WorkItem.ExecutionStartTime)),
        ("AnyMasterEntity", nameof(IAnyMasterEntity.Password)),
        (nameof(PersonalAccessToken), nameof(PersonalAccessToken.TokenHash))
    ];

    /// <summary>
    ///     Entities type that will be logged once without any property changes
    /// </summary>
    private readonly List<string> ENTITIES_TO_LOG_WITHOUT_PROPERTY_CHANGES =
    [
        nameof(WorkQueue)
    ];

    /// <summary>
    /// Set for the length of one WriteAuditAsync call and cleared in its finally block; while it is
    /// set, further calls on this instance return at the guard. It is a plain instance field with
    /// no locking.
    /// </summary>
    private bool _isSaving;

    /// <summary>
    ///     Logs changes of saved entities
    /// </summary>
    public override InterceptionResult<int> SavingChanges(DbContextEventData eventData,
        InterceptionResult<int> result)
    {
        // Blocks on the asynchronous audit write so the records are built and handed over before
        // the base call lets the save continue.
        WriteAuditAsync(eventData).GetAwaiter().GetResult();

        return base.SavingChanges(eventData, result);
    }

    /// <summary>
    ///     Logs changes of saved entities
    /// </summary>
    public override async ValueTask<InterceptionResult<int>> SavingChangesAsync(DbContextEventData eventData,
        InterceptionResult<int> result, CancellationToken cancellationToken = default)
    {
        await WriteAuditAsync(eventData);

        return await base.SavingChangesAsync(eventData, result, cancellationToken);
    }

    private async Task WriteAuditAsync(DbContextEventData eventData)
    {
        // A null Context gives a null service, which the guard below treats as a reason to skip
        // auditing.
        var auditService = eventData.Context?.GetService<IAuditService>();

        // Auditing is skipped when a write is already in progress, the detailed audit feature is
        // off, the context is not a MasterDbContextBase (which supplies the user), or no audit
        // service is available.
        if (_isSaving
            || !MasterFeatureManager.IsDetailedAuditEnabled()
            || eventData.Context is not MasterDbContextBase dbContext
            || auditService == null)
            return;

        try
        {
            _isSaving = true;

            var audits = new List<AuditRecord>();
            // The domain name and account name are fetched once per save and copied into every
            // record built below.
            var (fqdn, samaccountname) = await dbContext.User.GetDomainUserAsync();

            // Only entries passing ShouldAudit contribute, and each may add zero, one or several
            // records.
            foreach (var entry in eventData.Context.ChangeTracker.Entries().Where(ShouldAudit))
                audits.AddRange(CreateAuditEntries(entry, dbContext.User?.Id, fqdn, samaccountname));

            // All records from this save go to the audit service in a single call.
            await SaveAuditsAsync(auditService, audits);
        }
        finally
        {
            // Cleared even when building or saving records throws, so later saves are still
            // audited; the exception itself still propagates out of the save call.
            _isSaving = false;
        }
    }

    /// <summary>
    /// Added and deleted entities get one record without property details, modified Setting
    /// entities get one record describing their Value, and other modified entities get one record
    /// per property accepted by ShouldLogProperty. For example, a modified entity with two changed,
    /// non-ignored properties yields two records.
    /// </summary>
    private List<AuditRecord> CreateAuditEntries(EntityEntry entry, string? userId, string domainName,
        string domainUserName)
    {
        var auditRecordList = new List<AuditRecord>();
        // The runtime type's simple name, without namespace, is the key for every ignore list and
        // for MapSection.
        var entityName = entry.Entity.GetType().Name;

        if (entry.State is EntityState.Added or EntityState.Deleted)
        {
            AuditRecord auditRecord = BuildAuditRecord(entry, entityName, userId, domainName, domainUserName);
            auditRecordList.Add(auditRecord);
        }
        else if (entry.State == EntityState.Modified)
        {
            if (entry.Entity is Setting)
            {
                AuditRecord auditRecord = BuildSettingAuditRecord(entry, entityName, userId, domainName, domainUserName);
                auditRecordList.Add(auditRecord);
            }
            else
            {
                foreach (var propertyEntry in entry.Properties.Where(x => ShouldLogProperty(entityName, x)))
                {
                    AuditRecord auditRecord = BuildAuditRecord(entry, entityName, userId, domainName, domainUserName,
                        propertyEntry);
                    auditRecordList.Add(auditRecord);
                }


                // When no property qualified, a type listed in
                // ENTITIES_TO_LOG_WITHOUT_PROPERTY_CHANGES that implements IAuditableEntity still
                // gets one record without property name or values. This way an update that touched
                // only ignored properties, such as ModifiedOn, is still visible.
                if (auditRecordList.Count == 0 && ENTITIES_TO_LOG_WITHOUT_PROPERTY_CHANGES.Contains(entityName) &&
                    entry.Entity is IAuditableEntity)
                {
                    AuditRecord auditRecord = BuildAuditRecord(entry, entityName, userId, domainName, domainUserName);
                    auditRecordList.Add(auditRecord);
                }
            }
        }

        return auditRecordList;
    }

    /// <summary>
    /// Without a propertyEntry, both value lookups receive null and return empty strings and the
    /// property name is null. Records for whole adds, deletes and the fallback case are built this
    /// way.
    /// </summary>
    private AuditRecord BuildAuditRecord(EntityEntry entry, string entityName, string? userId, string domainName,
        string domainUserName, PropertyEntry? propertyEntry = null)
    {
        var (entityId, changedObjectName) = GetIdNameValues(entry, entityName);

        string? oldValue = GetValueAsString(propertyEntry?.OriginalValue, entityName,
            propertyEntry);
        string? newValue =
            GetValueAsString(propertyEntry?.CurrentValue, entityName, propertyEntry);

        // A null user id or the system user's id is recorded as "system".
        return new AuditRecord(
            userId == SystemMasterUser.USER_ID || userId == null ? "system" : userId,
            MapAction(entry.State),
            MapSection(entityName),
            BuildComment(entry, entityName),
            string.Empty,
            entityId,
            changedObjectName,
            domainUserName,
            domainName,
            entityName,
            propertyEntry?.Metadata.Name,
            oldValue,
            newValue);
    }

    /// <summary>
    /// Writes one record per modified setting regardless of which columns changed. The current
    /// SettingType value goes in the property-name position, and the Value column's original and
    /// current values become old and new. Both properties are looked up with First, so an entity
    /// lacking either of them throws.
    /// </summary>
    private AuditRecord BuildSettingAuditRecord(EntityEntry entry, string entityName, string? userId, string domainName,
        string domainUserName)
    {
        var (entityId, changedObjectName) = GetIdNameValues(entry, entityName);

        // Null and the system user's id are both recorded as "system", as in BuildAuditRecord.
        var finalUserId = userId == SystemMasterUser.USER_ID || userId == null ? "system" : userId;
        var propertyName = entry.Properties.First(p => p.Metadata.Name == "SettingType");
        var settingValue = entry.Properties.First(p => p.Metadata.Name == "Value");

        return new AuditRecord(
            finalUserId,
            MapAction(entry.State),
            MapSection(entityName),
            BuildComment(entry, entityName),
            string.Empty,
            entityId,
            changedObjectName,
            domainUserName,
            domainName,
            entityName,
            propertyName.CurrentValue!.ToString(),
            GetValueAsString(settingValue.OriginalValue, entityName, settingValue),
            GetValueAsString(settingValue.CurrentValue, entityName, settingValue));
    }

    /// <summary>
    /// Builds text such as "RpaProject has bin added." from the lower-cased state name. For an
    /// added restricted entity with access group 5, " Assigned access group ID: 5" is appended.
    /// </summary>
    private static string BuildComment(EntityEntry entry, string entityName)
    {
        var entryType = entry.State.ToString().ToLower();
        var comment = $"{entityName} has bin {entryType}.";

        if (entry.State == EntityState.Added)
            if (entry.Entity is IRestrictedEntity modifiedRestricted)
                if (modifiedRestricted.AccessGroupId.HasValue)
                    comment += $" Assigned access group ID: {modifiedRestricted.AccessGroupId}";

        return comment;
    }

    private static async Task SaveAuditsAsync(IAuditService? auditService, List<AuditRecord> auditList)
    {
        if (auditList.Count == 0) return;

        // Only reached with a service that WriteAuditAsync has already checked for null, and only
        // when at least one record exists.
        await auditService.AddAuditRecordsAsync(auditList, true);
    }

    /// <summary>
    /// Returns the entity id and a display name. The id is the original Id value and is left empty
    /// for added entities. The name is taken from Name, else Key, using the original value before
    /// the current one. Without either, a deleted Foo with Id 42 becomes "Foo: 42" and an added Foo
    /// becomes "New Foo".
    /// </summary>
    private static (string?, string) GetIdNameValues(EntityEntry entry, string entityName)
    {
        string entityId = entry.State is not EntityState.Added
            ? entry.Properties.FirstOrDefault(x => x.Metadata.Name == "Id")?.OriginalValue?.ToString() ?? string.Empty
            : string.Empty;
        var nameProperty = entry.Properties.FirstOrDefault(x => x.Metadata.Name == "Name")
                           ?? entry.Properties.FirstOrDefault(x => x.Metadata.Name == "Key");
        var entityValue = nameProperty?.OriginalValue?.ToString()
                          ?? nameProperty?.CurrentValue?.ToString();

        if (string.IsNullOrEmpty(entityValue))
            entityValue = string.IsNullOrEmpty(entityId) ? $"New {entityName}" : $"{entityName}: {entityId}";

        return (entityId, entityValue);
    }

    /// <summary>
    /// Null values and values barred by ShouldLogValue become empty strings. Arrays are joined with
    /// ", ", so [1, 2] gives "1, 2". DateTime uses the dd.MM.yyyy HH:mm:ss pattern, and everything
    /// else uses ToString.
    /// </summary>
    private string? GetValueAsString(object? value, string entityName, PropertyEntry? propertyEntry)
    {
        if (value is not { } nonNullValue || !ShouldLogValue(entityName, propertyEntry)) return string.Empty;

        if (nonNullValue.GetType().IsArray)
        {
            if (nonNullValue is not IEnumerable enumerable) return string.Empty;

            return string.Join(", ", enumerable.Cast<object>().Select(x => x.ToString()));
        }

        if (nonNullValue is DateTime) return ((DateTime)nonNullValue).ToString("dd.MM.yyyy HH:mm:ss");

        return nonNullValue.ToString();
    }


    /// <summary>
    /// Keeps entries that are added, modified or deleted, whose type name is not in
    /// ENTITIES_TO_IGNORE, and whose runtime type is not a two-parameter Dictionary (type name
    /// "Dictionary`2").
    /// </summary>
    private bool ShouldAudit(EntityEntry entry)
    {
        var entityName = entry.Entity.GetType().Name;
        var entityStatus = entry.State;

        return !ENTITIES_TO_IGNORE.Contains(entityName) && entityName != "Dictionary`2" &&
               entityName != "Dictionary`2s"
               && entityStatus is EntityState.Added or EntityState.Modified or EntityState.Deleted
            ;
    }

    /// <summary>
    /// A modified property is logged when its value is not compared, or when its old and new text
    /// differ, and when it is not ignored for this type or for "AnyMasterEntity". Values are not
    /// compared when ShouldLogValue is false, as for a byte[] column, which is then logged with
    /// empty values. Because text is compared, a DateTime that moved by less than a second formats
    /// the same and is skipped.
    /// </summary>
    private bool ShouldLogProperty(string entityName, PropertyEntry propEntry)
    {
        var propName = propEntry.Metadata.Name;
        string? oldValue = GetValueAsString(propEntry.OriginalValue, entityName, propEntry);
        string? newValue = GetValueAsString(propEntry.CurrentValue, entityName, propEntry);

        return propEntry.IsModified
               && (!ShouldLogValue(entityName, propEntry) || oldValue != newValue)
               && !PROPERTIES_TO_IGNORE.Contains((entityName, propName))
               && !PROPERTIES_TO_IGNORE.Contains(("AnyMasterEntity", propName));
    }

    /// <summary>
    /// Returns false for a missing entry, for byte[] and StoredFileData properties, and for pairs
    /// in VALUES_TO_IGNORE for this type or under "AnyMasterEntity". Such properties can still
    /// produce records, but with empty old and new values.
    /// </summary>
    private bool ShouldLogValue(string entityName, PropertyEntry? propEntry)
    {
        if (propEntry == null) return false;

        var propName = propEntry.Metadata.Name;
        var propType = propEntry.Metadata.ClrType;

        return propType != typeof(byte[])
               && propType != typeof(StoredFileData)
               && !VALUES_TO_IGNORE.Contains((entityName, propName))
               && !VALUES_TO_IGNORE.Contains(("AnyMasterEntity", propName));
    }

    /// <summary>
    /// Only the three states that ShouldAudit lets through are mapped; any other state throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private static LoggableAction MapAction(EntityState entityState)
    {
        return entityState switch
        {
            EntityState.Added => LoggableAction.Create,
            EntityState.Modified => LoggableAction.Update,
            EntityState.Deleted => LoggableAction.Delete,
            _ => throw new ArgumentOutOfRangeException(nameof(entityState), entityState, null)
        };
    }


    /// <summary>
    /// Listed types get fixed section names, and three mail-related types share "MailAccounts". Any
    /// other name gets an "s" appended, so WorkQueue becomes "WorkQueues".
    /// </summary>
    private static string MapSection(string entityName)
    {
        return entityName switch
        {
            nameof(RpaProject) => "Projects",
            nameof(RpaProjectTemplate) => "ProjectTemplates",
            nameof(Dependency) => "Dependencies",
            nameof(ScheduleDefinition) => "ScheduleTypes",
            nameof(IdpProcess) => "IdpProcesses",
            nameof(MailAccountSettings) => "MailAccounts",
            nameof(MailAccountSettingsProtocol) => "MailAccounts",
            nameof(ExtendedSettings) => "MailAccounts",
            _ => $"{entityName}s"
        };
    }
}
