/*
 * Treats parameter source references as equal when the schema id, the source id and the source
 * type all match.
 */
using GalmeRo.Workflows.Core.Data.Models;

namespace GalmeRo.Workflows.Services;

public sealed class WorkflowParameterSourceReferenceEqualityComparer : IEqualityComparer<WorkflowParameterSourceReference>
{
    public bool Equals(WorkflowParameterSourceReference x, WorkflowParameterSourceReference y)
    {
        // Null-conditional access makes two null references compare equal.
        return x?.WorkflowSchemaId == y?.WorkflowSchemaId && x?.ParameterSourceId == y?.ParameterSourceId
                                                          && x?.ParameterSourceType == y?.ParameterSourceType;
    }

    public int GetHashCode(WorkflowParameterSourceReference obj)
    {
        // Hashes the same three fields that Equals compares, so equal references hash alike.
        return HashCode.Combine(obj.WorkflowSchemaId, obj.ParameterSourceId, (int)obj.ParameterSourceType);
    }
}
