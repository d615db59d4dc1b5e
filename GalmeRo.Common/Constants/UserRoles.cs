/*
 * Defines the role names, the role-permission claim type, and the permission name lists for each
 * built-in role. The lists hold PermissionEnum member names made with nameof, so renaming or
 * removing an enum member stops this file from building. The Admin list is computed from the enum
 * itself. The Developer and Business analyst lists are kept by hand. A new PermissionEnum member
 * therefore reaches Admin automatically, but reaches the other roles only when it is added here.
 */
using System;
using GalmeRo.Common.Enums;

namespace GalmeRo.Common.Constants;

/// <summary>
/// Role names are plain strings, and BUSINESS_ANALYST_ROLE contains a space. An ordinal comparison
/// needs the exact spelling, space and case.
/// </summary>
public static class UserRoles
{
    public const string ADMIN_ROLE = "Admin";

    public const string DEVELOPER_ROLE = "Developer";

    public const string BUSINESS_ANALYST_ROLE = "Business analyst";
    /// <summary>
    /// Claim type string. The permission arrays below hold names of PermissionEnum members.
    /// </summary>
    public const string ROLE_PERMISSION_CLAIM_TYPE = "RolePermission";
    
    /// <summary>
    /// On top of every Business analyst entry, Developer adds create, update and delete for
    /// projects, project versions, templates and template versions, and for IDP processes and
    /// templates. It also adds all data queue and dependency permissions, plus SettingsUpdate. The
    /// field is readonly but its elements can still be reassigned, which would change the
    /// permissions every reader sees.
    /// </summary>
    public static readonly string[] DEVELOPER_ROLE_PERMISSIONS =
    [
        nameof(PermissionEnum.HostRead),
        nameof(PermissionEnum.AgentRead),
        nameof(PermissionEnum.AgentExecute),
        nameof(PermissionEnum.ProjectCreate),
        nameof(PermissionEnum.ProjectRead),
        nameof(PermissionEnum.ProjectUpdate),
        nameof(PermissionEnum.ProjectDelete),
        nameof(PermissionEnum.ProjectVersionCreate),
        nameof(PermissionEnum.ProjectVersionRead),
        nameof(PermissionEnum.ProjectVersionUpdate),
        nameof(PermissionEnum.ProjectVersionDelete),
        nameof(PermissionEnum.ProjectTemplateCreate),
        nameof(PermissionEnum.ProjectTemplateRead),
        nameof(PermissionEnum.ProjectTemplateUpdate),
        nameof(PermissionEnum.ProjectTemplateDelete),
        nameof(PermissionEnum.ProjectTemplateVersionCreate),
        nameof(PermissionEnum.ProjectTemplateVersionRead),
        nameof(PermissionEnum.ProjectTemplateVersionUpdate),
        nameof(PermissionEnum.ProjectTemplateVersionDelete),
        nameof(PermissionEnum.WorkflowCreate),
        nameof(PermissionEnum.WorkflowRead),
        nameof(PermissionEnum.WorkflowUpdate),
        nameof(PermissionEnum.WorkflowDelete),
        nameof(PermissionEnum.WorkflowExecute),
        nameof(PermissionEnum.WorkflowHistoryRead),
        nameof(PermissionEnum.WorkflowHistoryDelete),
        nameof(PermissionEnum.WorkflowLogRead),
        nameof(PermissionEnum.SchedulerCreate),
        nameof(PermissionEnum.SchedulerRead),
        nameof(PermissionEnum.SchedulerUpdate),
        nameof(PermissionEnum.SchedulerDelete),
        nameof(PermissionEnum.ScheduleTypeCreate),
        nameof(PermissionEnum.ScheduleTypeRead),
        nameof(PermissionEnum.ScheduleTypeUpdate),
        nameof(PermissionEnum.ScheduleTypeDelete),
        nameof(PermissionEnum.RpaParameterCreate),
        nameof(PermissionEnum.RpaParameterRead),
        nameof(PermissionEnum.RpaParameterUpdate),
        nameof(PermissionEnum.RpaParameterDelete),
        nameof(PermissionEnum.DataQueueCreate),
        nameof(PermissionEnum.DataQueueRead),
        nameof(PermissionEnum.DataQueueUpdate),
        nameof(PermissionEnum.DataQueueDelete),
        nameof(PermissionEnum.DataQueueDetailsCreate),
        nameof(PermissionEnum.DataQueueDetailsRead),
        nameof(PermissionEnum.DataQueueDetailsUpdate),
        nameof(PermissionEnum.DataQueueDetailsDelete),
        nameof(PermissionEnum.SettingsRead),
        nameof(PermissionEnum.SettingsUpdate),
        nameof(PermissionEnum.UserProfileRead),
        nameof(PermissionEnum.ChangePasswordUpdate),
        nameof(PermissionEnum.DependencyCreate),
        nameof(PermissionEnum.DependencyRead),
        nameof(PermissionEnum.DependencyDelete),
        nameof(PermissionEnum.DependencyVersionRead),
        nameof(PermissionEnum.DependencyVersionUpdate),
        nameof(PermissionEnum.DependencyVersionCreate),
        nameof(PermissionEnum.IdpProcessRead),
        nameof(PermissionEnum.IdpProcessCreate),
        nameof(PermissionEnum.IdpProcessUpdate),
        nameof(PermissionEnum.IdpProcessDelete),
        nameof(PermissionEnum.IdpTemplateRead),
        nameof(PermissionEnum.IdpTemplateCreate),
        nameof(PermissionEnum.IdpTemplateUpdate),
        nameof(PermissionEnum.IdpTemplateDelete),
        nameof(PermissionEnum.WorkDefinitionCreate),
        nameof(PermissionEnum.WorkDefinitionRead),
        nameof(PermissionEnum.WorkDefinitionUpdate),
        nameof(PermissionEnum.WorkDefinitionDelete),
        nameof(PermissionEnum.WorkDefinitionExecute),
        nameof(PermissionEnum.WorkItemLogRead),
        nameof(PermissionEnum.WorkQueueCreate),
        nameof(PermissionEnum.WorkQueueRead),
        nameof(PermissionEnum.WorkQueueUpdate),
        nameof(PermissionEnum.WorkQueueDelete),
        nameof(PermissionEnum.WorkQueueDetailsCreate),
        nameof(PermissionEnum.WorkQueueDetailsRead),
        nameof(PermissionEnum.WorkQueueDetailsDelete),
        nameof(PermissionEnum.AdminMailAccountCreate),
        nameof(PermissionEnum.AdminMailAccountRead),
        nameof(PermissionEnum.AdminMailAccountUpdate),
        nameof(PermissionEnum.AdminMailAccountDelete)
    ];

    /// <summary>
    /// Every entry here also appears in DEVELOPER_ROLE_PERMISSIONS, so this role is a strict subset
    /// of Developer. It keeps read-only access to projects, templates, IDP processes and IDP
    /// templates. It has no data queue or dependency permissions, and has SettingsRead without
    /// SettingsUpdate. Work queues, work definitions, workflows, schedulers, schedule types, RPA
    /// parameters and mail accounts have the same operations in both lists.
    /// </summary>
    public static readonly string[] BUSINESS_ANALYST_ROLE_PERMISSIONS =
    [
        nameof(PermissionEnum.HostRead),
        nameof(PermissionEnum.AgentRead),
        nameof(PermissionEnum.AgentExecute),
        nameof(PermissionEnum.ProjectRead),
        nameof(PermissionEnum.ProjectVersionRead),
        nameof(PermissionEnum.ProjectTemplateRead),
        nameof(PermissionEnum.ProjectTemplateVersionRead),
        nameof(PermissionEnum.WorkflowCreate),
        nameof(PermissionEnum.WorkflowRead),
        nameof(PermissionEnum.WorkflowUpdate),
        nameof(PermissionEnum.WorkflowDelete),
        nameof(PermissionEnum.WorkflowExecute),
        nameof(PermissionEnum.WorkflowHistoryRead),
        nameof(PermissionEnum.WorkflowHistoryDelete),
        nameof(PermissionEnum.WorkflowLogRead),
        nameof(PermissionEnum.SchedulerCreate),
        nameof(PermissionEnum.SchedulerRead),
        nameof(PermissionEnum.SchedulerUpdate),
        nameof(PermissionEnum.SchedulerDelete),
        nameof(PermissionEnum.ScheduleTypeCreate),
        nameof(PermissionEnum.ScheduleTypeRead),
        nameof(PermissionEnum.ScheduleTypeUpdate),
        nameof(PermissionEnum.ScheduleTypeDelete),
        nameof(PermissionEnum.RpaParameterCreate),
        nameof(PermissionEnum.RpaParameterRead),
        nameof(PermissionEnum.RpaParameterUpdate),
        nameof(PermissionEnum.RpaParameterDelete),
        nameof(PermissionEnum.SettingsRead),
        nameof(PermissionEnum.UserProfileRead),
        nameof(PermissionEnum.ChangePasswordUpdate),
        nameof(PermissionEnum.IdpProcessRead),
        nameof(PermissionEnum.IdpTemplateRead),
        nameof(PermissionEnum.WorkDefinitionCreate),
        nameof(PermissionEnum.WorkDefinitionRead),
        nameof(PermissionEnum.WorkDefinitionUpdate),
        nameof(PermissionEnum.WorkDefinitionDelete),
        nameof(PermissionEnum.WorkDefinitionExecute),
        nameof(PermissionEnum.WorkItemLogRead),
        nameof(PermissionEnum.WorkQueueCreate),
        nameof(PermissionEnum.WorkQueueRead),
        nameof(PermissionEnum.WorkQueueUpdate),
        nameof(PermissionEnum.WorkQueueDelete),
        nameof(PermissionEnum.WorkQueueDetailsCreate),
        nameof(PermissionEnum.WorkQueueDetailsRead),
        nameof(PermissionEnum.WorkQueueDetailsDelete),
        nameof(PermissionEnum.AdminMailAccountCreate),
        nameof(PermissionEnum.AdminMailAccountRead),
        nameof(PermissionEnum.AdminMailAccountUpdate),
        nameof(PermissionEnum.AdminMailAccountDelete)
    ];

    /// <summary>
    /// Enum.GetNames returns every PermissionEnum member name, sorted by underlying value, once
    /// during static initialization. Admin therefore holds all permissions, including members added
    /// to the enum later, without any edit here.
    /// </summary>
    public static readonly string[] ADMIN_ROLE_PERMISSIONS = Enum.GetNames<PermissionEnum>();
}
