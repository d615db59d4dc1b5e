/*
 * Names the fields a list filter can target, from search terms and periods to agents, queues,
 * licenses, users and workflow-condition fields. Members have implicit values counted from
 * Undefined at zero, so their order fixes their numbers.
 */
namespace GalmeRo.Common.Models.Enums;

public enum FilterElements
{
    /// <summary>
    /// Undefined is zero, the value of an unset field.
    /// </summary>
    Undefined,
    SearchTerm,
    Period,
    LoggableAction,
    Agent,
    Status,
    Task,
    QueueItemStatus,
    QueueItemErrorType,
    AccessGroup,
    Process,
    ScheduleTypeMode,
    LogLevel,
    LicenseUID,
    UserStatus,
    Project,
    TaskQueue,
    StartType,
    FilterConditions,
    TaskQueueItemStatus,
    Queue,
    TaskQueueType,
    WarehouseSettings,
    DependencyLicense,
    DependencyAuthor,
    DependencyTag,
    DependencyType,
    DependencyName,
    WarehouseProviderType,
    FileType,
    ProcessLogBlock,
    UserGroup,
    QueueItemPriority,
    AgentGroup,
    QueueItemCreationTime,
    ProcessStatus,
    WorkflowStartType,
    UserModel,
    Host,
    ScheduleType,
    ScheduleMode,
    Active,
    DataType,
    Data,
    UserRole,
    UserGroups,
    UserRoles,
    ADStatus,
    LicenseTypes,
    LicenseStatus,
    IsFree,
    User,
    Sections,
    AuditId,
    DomainUserName,
    NameOfDomain,
    EndTime,
    QueueItemUpdatePeriod,
    WorkQueue,
    WorkDefinition,
    IdpTemplate,
    IdpProcess,
    LicenseRequester,
    LicenseName,
    WorkStatus,
    WorkQueueType,
    ProjectTemplateType,
    IdpProcessStatus,
    RpaProjectTemplate,
    WorkflowSchema,
    IsPrivate,
    NugetAuthor,
    NugetTag,
    NugetLicense,

    #region Workflow conditions

    /// <summary>
    /// The workflow-condition elements continue the implicit count after NugetLicense, so adding a
    /// member above this point would renumber all six of them.
    /// </summary>
    EventType,
    HandlerType,
    Category,
    IsActive,
    RelatedEntity,
    EventSubscription

    #endregion
}
