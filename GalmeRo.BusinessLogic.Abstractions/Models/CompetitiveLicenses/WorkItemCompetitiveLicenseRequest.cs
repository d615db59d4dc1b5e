/*
 * Request record wrapping a work item entity and a requester; when omitted, UserName is an empty
 * string rather than null.
 */
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models.CompetitiveLicenses;

public record WorkItemCompetitiveLicenseRequest(
    Common.Models.Entities.WorkItem WorkItem,
    LicenseRequester Requester,
    string UserName = "");
