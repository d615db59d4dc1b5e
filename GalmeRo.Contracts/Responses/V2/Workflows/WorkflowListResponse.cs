/*
 * List envelope of workflow rows, built empty or from a prepared item list.
 */
using GalmeRo.Contracts.Models;

namespace GalmeRo.Contracts.Responses.V2.Workflows;

public sealed class WorkflowListResponse : ListApiResponseBase<WorkflowListResponseItem>
{
    public WorkflowListResponse()
    {
    }

    public WorkflowListResponse(List<WorkflowListResponseItem> items) : base(items)
    {
    }
}
