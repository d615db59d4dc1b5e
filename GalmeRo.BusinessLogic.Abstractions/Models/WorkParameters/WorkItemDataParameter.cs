/*
 * Extends the base work item parameter with one extra long, DataId.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models.WorkParameters;

public sealed record WorkItemDataParameter : WorkItemParameter
{
    public long DataId { get; init; }
}
