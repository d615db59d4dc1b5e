/*
 * An immutable authentication audit entry with a typed section. The IP address defaults to empty
 * and the related user to null.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.UserAuth;

namespace GalmeRo.BusinessLogic.Abstractions.Models.Audit;

public record AuthAuditRecord(LoggableAction Action,
    Sections ActionSection,
    string UserName,
    string Comment, string Ip = "", MasterAppUser User = null);
