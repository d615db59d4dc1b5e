/*
 * One workflow row. Status is a plain string, and AccessGroupId may be null.
 */
namespace GalmeRo.Contracts.Responses.V2.Workflows;

public sealed record WorkflowListResponseItem
{
    public long Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string Status { get; set; }
    public DateTime CreatedOn { get; set; }
    public long? AccessGroupId { get; set; }
}
