/*
 * Adds no members, so only its record type distinguishes it from other WorkItemParameter kinds.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models.WorkParameters;

public sealed record WorkItemUserInputParameter : WorkItemParameter;
