/*
 * Rolls back the initial master-database schema on PostgreSQL by tearing it down in a fixed order
 * inside the Down override, which EF Core runs when this migration is reverted. It first removes
 * eleven named foreign keys, then drops every listed table, with link and child tables ahead of
 * the tables they sit beside. No state is kept between calls, and the order of the statements is
 * the only rule. PostgreSQL rejects a plain DROP TABLE on a table that another table's foreign key
 * still references.
 */
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The five AccessGroupId keys go first because AccessGroup is dropped below, ahead of
            // DataQueue, RpaProject, RpaProjectTemplate, WorkDefinition and WorkQueue. With these
            // constraints still in place, that drop would fail.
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

            // Agent is dropped after both Host and WorkItem. Its HostId and CurrentWorkItemId keys
            // must be removed here, or the drops of Host and WorkItem would be rejected.
            migrationBuilder.DropForeignKey(
                name: "FK_Agent_Host_HostId",
                table: "Agent");

            migrationBuilder.DropForeignKey(
                name: "FK_Agent_WorkItem_CurrentWorkItemId",
                table: "Agent");

            // WarehouseSetting is dropped before RpaProjectVersion and RpaProjectTemplateVersion,
            // so the SettingId keys on those two version tables have to go first.
            migrationBuilder.DropForeignKey(
                name: "FK_RpaProjectTemplateVersion_WarehouseSetting_SettingId",
                table: "RpaProjectTemplateVersion");

            migrationBuilder.DropForeignKey(
                name: "FK_RpaProjectVersion_WarehouseSetting_SettingId",
                table: "RpaProjectVersion");

            // Removing the ActiveVersionId keys lets RpaProjectVersion be dropped before
            // RpaProject, and RpaProjectTemplateVersion before RpaProjectTemplate. Otherwise each
            // version table would still be referenced by its project table at the moment it is
            // dropped.
            migrationBuilder.DropForeignKey(
                name: "FK_RpaProject_RpaProjectVersion_ActiveVersionId",
                table: "RpaProject");

            migrationBuilder.DropForeignKey(
                name: "FK_RpaProjectTemplate_RpaProjectTemplateVersion_ActiveVersionId",
                table: "RpaProjectTemplate");

            // Table drops start with link and child tables such as the AccessGroupTo... join
            // tables. Parents such as AccessGroup and UserGroup appear later in the list.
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

            // The Quartz scheduler tables are spread across the list. The per-kind trigger tables
            // here come before qrtz_triggers, which comes before qrtz_job_details, following the
            // child-to-parent direction of that scheduler's schema.
            migrationBuilder.DropTable(
                name: "qrtz_blob_triggers");

            migrationBuilder.DropTable(
                name: "qrtz_calendars");

            migrationBuilder.DropTable(
                name: "qrtz_cron_triggers");

            migrationBuilder.DropTable(
                name: "qrtz_fired_triggers");

            migrationBuilder.DropTable(
                name: "qrtz_locks");

            migrationBuilder.DropTable(
                name: "qrtz_paused_trigger_grps");

            migrationBuilder.DropTable(
                name: "qrtz_scheduler_state");

            migrationBuilder.DropTable(
                name: "qrtz_simple_triggers");

            migrationBuilder.DropTable(
                name: "qrtz_simprop_triggers");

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

            // AgentGroup is dropped only after AccessGroupToAgentGroup and AgentGroupAgent, and
            // DataQueueItem only after DataQueueItemAttachmentFileLinks. Moving one of these above
            // its link table could make the drop fail if the link still holds a key to it.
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

            // qrtz_triggers waits until the blob, cron, simple, simprop and fired trigger tables
            // are gone, and qrtz_job_details is dropped further down for the same reason.
            migrationBuilder.DropTable(
                name: "qrtz_triggers");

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

            migrationBuilder.DropTable(
                name: "qrtz_job_details");

            // AccessGroup can be dropped this early, before DataQueue, RpaProject and the others,
            // only because their AccessGroupId keys were removed at the start of the method.
            migrationBuilder.DropTable(
                name: "AccessGroup");

            migrationBuilder.DropTable(
                name: "Host");

            migrationBuilder.DropTable(
                name: "WorkItem");

            // Agent follows Host and WorkItem. This order depends on the two Agent keys dropped at
            // the top, so moving those two statements below these drops would break the rollback.
            migrationBuilder.DropTable(
                name: "Agent");

            migrationBuilder.DropTable(
                name: "DataQueue");

            migrationBuilder.DropTable(
                name: "WorkDefinition");

            migrationBuilder.DropTable(
                name: "WorkQueue");

            // WarehouseSetting precedes both version tables, which relies on the SettingId keys
            // removed earlier.
            migrationBuilder.DropTable(
                name: "WarehouseSetting");

            // The version tables and their project tables are dropped in alternating pairs, each
            // version table just before its project table. This is possible only with the
            // ActiveVersionId keys already gone.
            migrationBuilder.DropTable(
                name: "RpaProjectVersion");

            migrationBuilder.DropTable(
                name: "RpaProject");

            migrationBuilder.DropTable(
                name: "RpaProjectTemplateVersion");

            // RpaProjectTemplate is the last table. Its ActiveVersionId key was dropped at the
            // start, so RpaProjectTemplateVersion could go just before it. After this statement
            // none of the tables named in this method remain.
            migrationBuilder.DropTable(
                name: "RpaProjectTemplate");
        }
    }
}
