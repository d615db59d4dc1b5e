/*
 * Wraps schedule definition rows in the shared list envelope, built empty or from a prepared item
 * list passed to the base. Each row carries its mode and execution time as plain strings and may
 * have no access group.
 */
namespace GalmeRo.Contracts.Responses.V2.ScheduleDefinitions;

public sealed class ScheduleDefinitionListResponse : ListApiResponseBase<ScheduleDefinitionListResponseItem>
{
    public ScheduleDefinitionListResponse()
    {
    }

    public ScheduleDefinitionListResponse(List<ScheduleDefinitionListResponseItem> items) : base(items)
    {
    }
}

public sealed class ScheduleDefinitionListResponseItem
{
    public long Id { get; set; }
    public string Name { get; set; }
    public string ScheduleMode { get; set; }
    public string ExecutionTime { get; set; }
    public long? AccessGroupId { get; set; }
}
