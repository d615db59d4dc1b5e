/*
 * Lists the role permissions the system checks, grouped by area. Most groups split rights into
 * Create, Read, Update, Delete and sometimes Execute, but not every group has all of them.
 */
namespace GalmeRo.Common.Enums;

/// <summary>
/// Role permissions. They are stored by member name as RolePermission claims (see
/// Constants/UserRoles.cs), so a renamed member no longer matches stored claims.
/// </summary>
public enum PermissionEnum
{
    /// <summary>
    /// No permission; in PermissionAttribute it means the action needs none.
    /// </summary>
    Undefined,

    /// <summary>
    /// Its name is the claim type of the role permission claims.
    /// </summary>
    RolePermission,

    /// <summary>
    /// For agents, read and execute are plain rights, while create, update and delete carry the
    /// Admin prefix.
    /// </summary>
    AgentRead,
    AgentExecute,
    AdminAgentCreate,
    AdminAgentUpdate,
    AdminAgentDelete,

    /// <summary>
    /// For hosts, read is plain and the changing rights carry the Admin prefix.
    /// </summary>
    HostRead,
    AdminHostCreate,
    AdminHostUpdate,
    AdminHostDelete,

    /// <summary>
    /// Every mail account right carries the Admin prefix, read included.
    /// </summary>
    AdminMailAccountCreate,
    AdminMailAccountRead,
    AdminMailAccountUpdate,
    AdminMailAccountDelete,

    DataQueueCreate,
    DataQueueRead,
    DataQueueUpdate,
    DataQueueDelete,
    DataQueueDetailsCreate,
    DataQueueDetailsRead,
    DataQueueDetailsUpdate,
    DataQueueDetailsDelete,

    /// <summary>
    /// Dependencies have create, read and delete but no update. Their versions have create, read
    /// and update but no delete.
    /// </summary>
    DependencyCreate,
    DependencyRead,
    DependencyDelete,
    DependencyVersionCreate,
    DependencyVersionRead,
    DependencyVersionUpdate,

    EventSubscriptionCreate,
    EventSubscriptionRead,
    EventSubscriptionUpdate,
    EventSubscriptionDelete,

    IdpProcessCreate,
    IdpProcessRead,
    IdpProcessUpdate,
    IdpProcessDelete,
    IdpTemplateCreate,
    IdpTemplateRead,
    IdpTemplateUpdate,
    IdpTemplateDelete,

    ProjectCreate,
    ProjectRead,
    ProjectUpdate,
    ProjectDelete,
    ProjectVersionCreate,
    ProjectVersionRead,
    ProjectVersionUpdate,
    ProjectVersionDelete,
    ProjectTemplateCreate,
    ProjectTemplateRead,
    ProjectTemplateUpdate,
    ProjectTemplateDelete,
    ProjectTemplateVersionCreate,
    ProjectTemplateVersionRead,
    ProjectTemplateVersionUpdate,
    ProjectTemplateVersionDelete,

    RobotLicenseCreate,
    RobotLicenseRead,
    RobotLicenseUpdate,
    RobotLicenseDelete,

    RpaParameterCreate,
    RpaParameterRead,
    RpaParameterUpdate,
    RpaParameterDelete,

    ScheduleTypeCreate,
    ScheduleTypeRead,
    ScheduleTypeUpdate,
    ScheduleTypeDelete,
    SchedulerCreate,
    SchedulerRead,
    SchedulerUpdate,
    SchedulerDelete,

    /// <summary>
    /// Settings, profile and password rights have no create or delete.
    /// </summary>
    SettingsRead,
    SettingsUpdate,
    UserProfileRead,
    ChangePasswordUpdate,

    WorkDefinitionCreate,
    WorkDefinitionRead,
    WorkDefinitionUpdate,
    WorkDefinitionDelete,
    WorkDefinitionExecute,

    /// <summary>
    /// Work items can only be read or deleted, and their logs can only be read.
    /// </summary>
    WorkItemRead,
    WorkItemDelete,
    WorkItemLogRead,

    WorkQueueCreate,
    WorkQueueRead,
    WorkQueueUpdate,
    WorkQueueDelete,
    /// <summary>
    /// Work queue details have create, read and delete but no update.
    /// </summary>
    WorkQueueDetailsCreate,
    WorkQueueDetailsRead,
    WorkQueueDetailsDelete,

    WorkflowCreate,
    WorkflowRead,
    WorkflowUpdate,
    WorkflowDelete,
    WorkflowExecute,
    WorkflowHistoryRead,
    WorkflowHistoryDelete,
    WorkflowLogRead
}
