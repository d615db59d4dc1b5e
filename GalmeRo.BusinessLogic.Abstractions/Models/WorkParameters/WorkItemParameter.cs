/*
 * Shared shape of work item parameters: id, name, string value, its source kind and data type, all
 * settable only during initialization.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models.WorkParameters;

public abstract record WorkItemParameter
{
    public long ParameterId { get; init; }
    public string ParameterName { get; init; }
    public string Value { get; init; }
    public ParameterValueSourceType ValueSourceType { get; init; }
    public DataType ParameterType { get; init; }
}
