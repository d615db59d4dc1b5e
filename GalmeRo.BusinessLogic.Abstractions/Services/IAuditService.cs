/*
 * Audit log writing and reading: AddAuditRecord overloads that take an AuditLog, loose strings, a
 * Sections value or an AuditRecord, an anyway variant, batch writes with a force flag, and paged
 * or streamed listing over one filter and sorter set.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.Audit;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IAuditService
{
    Task AddAuditRecord(AuditLog audit);
    /// <summary>
    /// Unlike the next overload, every string here is required except the IP address, and the
    /// section is free text rather than a Sections value.
    /// </summary>
    Task AddAuditRecord(string userName, LoggableAction action, string actionSection, string changedObject, string comment, string changedObjectName, string UserIpAddress = "");
    Task AddAuditRecord(string userName, LoggableAction action, Sections actionSection, string changedObject = "", string comment = "", string changedObjectName = "", string UserIpAddress = "");
    Task AddAuditRecord(AuditRecord auditRecord);
    Task AddAuditRecordAnywayAsync(AuditRecord auditRecord);
    Task AddAuditRecordAsync(AuthAuditRecord auditRecord);
    /// <summary>
    /// force defaults to false when omitted.
    /// </summary>
    Task AddAuditRecordsAsync(List<AuditRecord> auditRecords, bool force = false);
    /// <summary>
    /// skip and take page the result; StreamAsync takes the same filter and sorters without paging.
    /// </summary>
    Task<ListItemsResult<AuditListItem>> ListAsync(AuditListFilter filter, ListSortingModel[] sorters, int skip, int take);
    IAsyncEnumerable<AuditListItem> StreamAsync(AuditListFilter filter, ListSortingModel[] sorters);
}
