/*
 * Reverses the initial schema of the master database by removing every foreign key and table it
 * lists. EF Core runs Down when the database is migrated back to before this migration. The method
 * works in two phases: it first drops eleven foreign keys that would block the table drops, then
 * drops tables with dependent tables ahead of the tables they point to. Any new table added to
 * this schema must be dropped here before anything it references.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations
{
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // These five foreign keys tie DataQueue, RpaProject, RpaProjectTemplate,
            // WorkDefinition and WorkQueue to AccessGroup. AccessGroup is dropped further down
            // before all five of those tables, so these links must be gone first or that drop
            // would be rejected.
            migrationBuilder.DropForeignKey(
                name: "FK_DataQueue_AccessGroup_AccessGroupId",
                table: "DataQueue");

            migrationBuilder.DropForeignKey(
                name: "FK_RpaProject_AccessGroup_AccessGroupId",
                table: "RpaProject");

            migrationBuilder.DropForeignKey(
                name: "FK_RpaProjectTemplate_AccessGroup_AccessGroupId",
                table: "RpaProjectTemplate");

            migrationBuilder.DropForeignKey(
                name: "FK_WorkDefinition_AccessGroup_AccessGroupId",
                table: "WorkDefinition");

            migrationBuilder.DropForeignKey(
                name: "FK_WorkQueue_AccessGroup_AccessGroupId",
                table: "WorkQueue");

            // Agent is dropped after both Host and WorkItem. Removing its two outgoing keys here
            // lets Host and WorkItem be dropped while Agent still exists.
            migrationBuilder.DropForeignKey(
                name: "FK_Agent_Host_HostId",
                table: "Agent");

            migrationBuilder.DropForeignKey(
                name: "FK_Agent_WorkItem_CurrentWorkItemId",
                table: "Agent");

            // Both version tables point at WarehouseSetting through SettingId. WarehouseSetting is
            // dropped before RpaProjectVersion and RpaProjectTemplateVersion, so these keys have
            // to be removed up front.
            migrationBuilder.DropForeignKey(
                name: "FK_RpaProjectTemplateVersion_WarehouseSetting_SettingId",
                table: "RpaProjectTemplateVersion");

            migrationBuilder.DropForeignKey(
                name: "FK_RpaProjectVersion_WarehouseSetting_SettingId",
                table: "RpaProjectVersion");

            // The ActiveVersionId keys run from each project or template to its version table. The
            // version tables are dropped before RpaProject and RpaProjectTemplate, which only
            // works once these two keys are gone.
            migrationBuilder.DropForeignKey(
                name: "FK_RpaProject_RpaProjectVersion_ActiveVersionId",
                table: "RpaProject");

            migrationBuilder.DropForeignKey(
                name: "FK_RpaProjectTemplate_RpaProjectTemplateVersion_ActiveVersionId",
                table: "RpaProjectTemplate");

            // The table phase starts with the joining and leaf tables, such as
            // AccessGroupToAgentGroup and AccessGroupToUserGroup. Nothing in this list is dropped
            // before the tables that appear later, so clearing these first keeps the parent tables
            // free of incoming rows and keys.
            migrationBuilder.DropTable(
                name: "AccessGroupToAgentGroup");

            migrationBuilder.DropTable(
                name: "AccessGroupToUserGroup");

            migrationBuilder.DropTable(
                name: "AdminHistory");

            migrationBuilder.DropTable(
                name: "AgentFacade");

            migrationBuilder.DropTable(
                name: "AgentGroupAgent");

            migrationBuilder.DropTable(
                name: "AgentParameter");

            migrationBuilder.DropTable(
                name: "AuditLog");

            migrationBuilder.DropTable(
                name: "BackgroundProcess");

            migrationBuilder.DropTable(
                name: "ConnectedHost");

            migrationBuilder.DropTable(
                name: "CredentialInfo");

            migrationBuilder.DropTable(
                name: "DashboardSetting");

            migrationBuilder.DropTable(
                name: "DataQueueItemAttachmentFileLinks");

            migrationBuilder.DropTable(
                name: "DependencyToTag");

            migrationBuilder.DropTable(
                name: "DependencyVersionToAuthor");

            migrationBuilder.DropTable(
                name: "EmployeeCard");

            migrationBuilder.DropTable(
                name: "FilterSetFastItem");

            migrationBuilder.DropTable(
                name: "FilterSetItem");

            migrationBuilder.DropTable(
                name: "HostFacade");

            migrationBuilder.DropTable(
                name: "IdpQueueItem");

            migrationBuilder.DropTable(
                name: "IdpTemplateSample");

            migrationBuilder.DropTable(
                name: "IdpTemplatesLanguage");

            migrationBuilder.DropTable(
                name: "LicenseUtilization");

            migrationBuilder.DropTable(
                name: "MailAccountSettings");

            migrationBuilder.DropTable(
                name: "MasterLicense");

            migrationBuilder.DropTable(
                name: "MasterLicenseConfig");

            migrationBuilder.DropTable(
                name: "OldProcess");

            // The QRTZ_ detail tables are dropped here, while QRTZ_TRIGGERS follows later and
            // QRTZ_JOB_DETAILS comes after that. Keep that relative order when editing. Moving a
            // table ahead of one that still references it makes the drop fail.
            migrationBuilder.DropTable(
                name: "QRTZ_BLOB_TRIGGERS");

            migrationBuilder.DropTable(
                name: "QRTZ_CALENDARS");

            migrationBuilder.DropTable(
                name: "QRTZ_CRON_TRIGGERS");

            migrationBuilder.DropTable(
                name: "QRTZ_FIRED_TRIGGERS");

            migrationBuilder.DropTable(
                name: "QRTZ_LOCKS");

            migrationBuilder.DropTable(
                name: "QRTZ_PAUSED_TRIGGER_GRPS");

            migrationBuilder.DropTable(
                name: "QRTZ_SCHEDULER_STATE");

            migrationBuilder.DropTable(
                name: "QRTZ_SIMPLE_TRIGGERS");

            migrationBuilder.DropTable(
                name: "QRTZ_SIMPROP_TRIGGERS");

            migrationBuilder.DropTable(
                name: "Scheduler");

            migrationBuilder.DropTable(
                name: "Setting");

            migrationBuilder.DropTable(
                name: "StoredFilterSetItem");

            migrationBuilder.DropTable(
                name: "TableColumnSetting");

            migrationBuilder.DropTable(
                name: "UserActivity");

            migrationBuilder.DropTable(
                name: "UserGroupUser");

            migrationBuilder.DropTable(
                name: "UserSettings");

            migrationBuilder.DropTable(
                name: "WarehouseSettingToEntity");

            migrationBuilder.DropTable(
                name: "WorkDefinitionParameter");

            migrationBuilder.DropTable(
                name: "WorkflowAwaitingState");

            migrationBuilder.DropTable(
                name: "WorkflowHistory");

            migrationBuilder.DropTable(
                name: "WorkflowLog");

            migrationBuilder.DropTable(
                name: "WorkflowParameterSourceReference");

            migrationBuilder.DropTable(
                name: "WorkItemLog");

            migrationBuilder.DropTable(
                name: "WorkQueueRobotLicense");

            // The second group holds tables that earlier drops depended on. AgentGroup, for
            // example, comes only after AgentGroupAgent and AccessGroupToAgentGroup have been
            // removed.
            migrationBuilder.DropTable(
                name: "AgentGroup");

            migrationBuilder.DropTable(
                name: "DataQueueItemAttachmentFile");

            migrationBuilder.DropTable(
                name: "DataQueueItem");

            migrationBuilder.DropTable(
                name: "DependencyTag");

            migrationBuilder.DropTable(
                name: "DependencyAuthor");

            migrationBuilder.DropTable(
                name: "DependencyVersion");

            migrationBuilder.DropTable(
                name: "FilterSet");

            migrationBuilder.DropTable(
                name: "IdpFile");

            migrationBuilder.DropTable(
                name: "IdpProcess");

            migrationBuilder.DropTable(
                name: "IdpLanguageOption");

            // QRTZ_TRIGGERS is removed only after each QRTZ_ trigger-specific table above it has
            // been dropped.
            migrationBuilder.DropTable(
                name: "QRTZ_TRIGGERS");

            migrationBuilder.DropTable(
                name: "ScheduleDefinition");

            migrationBuilder.DropTable(
                name: "StoredFilterSet");

            migrationBuilder.DropTable(
                name: "TableSettings");

            migrationBuilder.DropTable(
                name: "UserGroup");

            migrationBuilder.DropTable(
                name: "RpaParameter");

            migrationBuilder.DropTable(
                name: "WorkflowSchema");

            migrationBuilder.DropTable(
                name: "RobotLicense");

            migrationBuilder.DropTable(
                name: "DependencyLicense");

            migrationBuilder.DropTable(
                name: "Dependency");

            migrationBuilder.DropTable(
                name: "IdpTemplate");

            // QRTZ_JOB_DETAILS is the last scheduler table, dropped after QRTZ_TRIGGERS.
            migrationBuilder.DropTable(
                name: "QRTZ_JOB_DETAILS");

            // AccessGroup can go at this point because the first five foreign keys were removed
            // and both of its link tables are already gone. The tables that held those keys are
            // still present until later.
            migrationBuilder.DropTable(
                name: "AccessGroup");

            migrationBuilder.DropTable(
                name: "Host");

            // WorkItem is dropped before Agent, which still exists at this point. This relies on
            // FK_Agent_WorkItem_CurrentWorkItemId having been removed at the start.
            migrationBuilder.DropTable(
                name: "WorkItem");

            migrationBuilder.DropTable(
                name: "Agent");

            migrationBuilder.DropTable(
                name: "DataQueue");

            migrationBuilder.DropTable(
                name: "WorkDefinition");

            migrationBuilder.DropTable(
                name: "WorkQueue");

            // WarehouseSetting is dropped ahead of the two version tables that used to reference
            // it. This is safe only because their SettingId keys were dropped in the first phase.
            migrationBuilder.DropTable(
                name: "WarehouseSetting");

            // Each version table is dropped before its owning project table. The ActiveVersionId
            // key from the owner was already removed, so nothing blocks this drop.
            migrationBuilder.DropTable(
                name: "RpaProjectVersion");

            migrationBuilder.DropTable(
                name: "RpaProject");

            migrationBuilder.DropTable(
                name: "RpaProjectTemplateVersion");

            // RpaProjectTemplate is the final drop. After it, every table named in this method has
            // been removed, and the foreign-key drops above have no tables left to refer to.
            migrationBuilder.DropTable(
                name: "RpaProjectTemplate");
        }
    }
}
