/*
 * Wraps scheduler rows in the shared list envelope, built empty or from a prepared item list. Each
 * row nests small models for the linked work definition, workflow definition and schedule
 * definition, each carrying both id and name.
 */
namespace GalmeRo.Contracts.Responses.V2.Schedulers;

public sealed class SchedulerListResponse : ListApiResponseBase<SchedulerListResponseItem>

{
    public SchedulerListResponse()
    {
    }

    public SchedulerListResponse(List<SchedulerListResponseItem> items) : base(items)
    {
    }
}

public sealed class SchedulerListResponseItem
{
    public long Id { get; set; }
    public bool IsActive { get; set; }
    public IdNameApiItemModel WorkDefinition { get; set; }
    public IdNameApiItemModel WorkflowDefinition { get; set; }
    public SchedulerListScheduleDefinitionItemApiModel ScheduleDefinition { get; set; }
    /// <summary>
    /// May be null; the time is sent as a string, not a DateTime.
    /// </summary>
    public string? NextExecutionTime { get; set; }
    public string AuthorTimeZoneOffset { get; set; }
    public long? AccessGroupId { get; set; }
    public string JobId { get; set; }
}

public sealed class IdNameApiItemModel
{
    public IdNameApiItemModel()
    {
    }

    /// <summary>
    /// Sets both fields at once; the empty constructor leaves Id at 0 and Name null.
    /// </summary>
    public IdNameApiItemModel(long id, string name)
    {
        Id = id;
        Name = name;
    }

    public long Id { get; set; }
    public string Name { get; set; }
}

public sealed class SchedulerListScheduleDefinitionItemApiModel
{
    public long Id { get; set; }
    public string Name { get; set; }
    public string ScheduleMode { get; set; }
}
