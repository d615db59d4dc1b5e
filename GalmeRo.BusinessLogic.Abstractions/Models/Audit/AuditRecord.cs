/*
 * An immutable audit entry that needs only a user name, an action and a section. All other
 * details, such as the changed object and the old and new values, default to empty strings.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models.Audit;

public record AuditRecord(
    string UserName,
    LoggableAction Action,
    string ActionSection,
    string Comment = "",
    string UserIpAddress = "",
    string ChangedObject = "",
    string ChangedObjectName = "",
    string DomainUserName = "",
    string NameOfDomain = "",
    string EntityName = "",
    string PropertyName = "",
    string OldValue = "",
    string NewValue = "");
