/*
 * Where a parameter's value comes from; Undefined is zero, the default.
 */
namespace GalmeRo.Common.Models.Enums;

public enum ParameterValueSourceType
{
    Undefined,
    UserInput,
    Data,
    Block,
    WorkflowParameter
}
