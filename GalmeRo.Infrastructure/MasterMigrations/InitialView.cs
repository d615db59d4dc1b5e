/*
 * Creates on the master database one scalar function and a set of read-only views over work items,
 * work definitions, data queues, access groups, ASP.NET Identity users and roles, robot licences
 * and licence use. Down removes all of them. The configured schema name is read once in Up and
 * used only to qualify the function call inside TopTasksWidgetView. The function has to be created
 * before that view, and dropped after it.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Common.AppConfiguration;
using GalmeRo.Common.Extensions;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;


namespace GalmeRo.Infrastructure.MasterMigrations
{
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20250626103604_InitialView")]
    public partial class InitialView : Migration
    {
        /// <summary>
        /// Each CREATE FUNCTION and CREATE VIEW gets its own Sql call because T-SQL requires either
        /// statement to be the only one in its batch.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {

            #region Functions

            // A null schema name falls back to dbo. T-SQL needs a schema prefix to call a scalar
            // function. The function below is created without one, so it lands in the connection's
            // default schema, and this value has to name that same schema.
            var schemaName = AppConfiguration.GetAppConfiguration().GetSchemaName() ?? "dbo";
            // The CTE yields hour offsets 0 to 11 from row numbers over spt_values. Each offset
            // joins work items for the given definition that ended within the last 12 hours, in
            // the same hour of day as now minus that offset. The join filters sit in ON, so
            // offsets with no matches survive with COUNT 0. Rows are ordered from offset 11 down
            // to 0, joined by FOR XML PATH, and STUFF drops the leading comma. The result looks
            // like [[-11,0],[-10,3],...,[0,2]].
            migrationBuilder.Sql(@"-- =============================================
-- Author:		Example Automation Team
-- Create date: 27.10.2023
-- Edit date: 04.12.2024
-- Description:	Getting task count by hour sparkline data for tabulator by WorkDefinitionId
CREATE FUNCTION fnGetSparkLine12hByWorkDefinitionId
(
    @WorkDefinitionId bigint =0
)
RETURNS nvarchar(max)
AS
    BEGIN

        DECLARE @result nvarchar(max);

        WITH counterCte (intVal)
        AS
        (
            SELECT TOP 12 intVal=row_number() OVER (ORDER BY (SELECT NULL)) -1
            FROM MASTER..spt_values n1
        )
        SELECT @result = '['+STUFF((
        SELECT ',['
        + CAST(-counterCte.intVal AS VARCHAR)
        + ','
        + CAST(COUNT(th.Id) AS VARCHAR)
        +']'
        FROM counterCte
        LEFT join [WorkItem] th
        on DATEPART(HOUR,th.ExecutionEndTime) = DATEPART(HOUR,DateAdd(HOUR,-counterCte.intVal,GETUTCDATE()))
        AND WorkDefinitionId=@WorkDefinitionId
        AND ExecutionEndTime > DATEADD(HOUR,-12,GETUTCDATE())
        group by counterCte.intVal
        order by counterCte.intVal desc
        FOR XML PATH(''), TYPE).value('.', 'VARCHAR(MAX)'), 1, 1, '') + ']'

        RETURN @result
    END");

            #endregion

            #region Views

            // Calls the sparkline function, so the function must already exist; Down drops this
            // view before the function. ORDER BY is allowed in a view only because of TOP, and
            // here it only picks which ten rows are returned. Every count covers work items
            // started in the last 12 hours, and '0001-01-01' in ExecutionEndTime separates running
            // from finished rows. The schema prefix is not bracketed, as in
            // Fix_TopTasksWidgetView_WorkStatus_Values, so a schema name must not need quoting.
            migrationBuilder.Sql($@"CREATE VIEW [TopTasksWidgetView]
AS
SELECT TOP 10 t.Id, t.Name, {schemaName}.fnGetSparkLine12hByWorkDefinitionId(t.Id) AS SparklineData, COUNT(th.Id) AS StartsCount,
      (SELECT COUNT(Id) AS Expr1
       FROM      WorkItem
       WHERE   (ExecutionStartTime > DATEADD(HOUR, - 12, GETUTCDATE())) AND (WorkDefinitionId = t.Id) AND (ExecutionEndTime = '0001-01-01') AND (WorkStatus = 1)) AS RunningCount,
      (SELECT COUNT(Id) AS Expr1
       FROM      WorkItem AS WorkItem_4
       WHERE   (ExecutionStartTime > DATEADD(HOUR, - 12, GETUTCDATE())) AND (WorkDefinitionId = t.Id) AND (ExecutionEndTime <> '0001-01-01') AND (WorkStatus = 3)) AS SuccessCount,
      (SELECT COUNT(Id) AS Expr1
       FROM      WorkItem AS WorkItem_3
       WHERE   (ExecutionStartTime > DATEADD(HOUR, - 12, GETUTCDATE())) AND (WorkDefinitionId = t.Id) AND (ExecutionEndTime <> '0001-01-01') AND (WorkStatus = 2)) AS FailedCount,
      (SELECT COUNT(Id) AS Expr1
       FROM      WorkItem AS WorkItem_2
       WHERE   (ExecutionStartTime > DATEADD(HOUR, - 12, GETUTCDATE())) AND (WorkDefinitionId = t.Id) AND (WorkStatus <> 2) AND (WorkStatus <> 3)) AS OtherStatusCount,
      (SELECT COALESCE (AVG(DATEDIFF(Second, ExecutionStartTime, ExecutionEndTime)), 0) AS Expr1
       FROM      WorkItem AS WorkItem_1
       WHERE   (ExecutionStartTime > DATEADD(HOUR, - 12, GETUTCDATE())) AND (WorkDefinitionId = t.Id) AND (ExecutionEndTime <> '0001-01-01') AND (WorkStatus = 3)) AS AvgTimeSec
FROM     WorkDefinition AS t LEFT OUTER JOIN
  WorkItem AS th ON th.WorkDefinitionId = t.Id AND th.ExecutionStartTime > DATEADD(HOUR, - 12, GETUTCDATE())
WHERE  (t.IsDeleted = 0)
GROUP BY t.Id, t.Name
ORDER BY StartsCount DESC");

            // Every row carries Id 0, so Id cannot tell rows apart; UserId is the only distinct
            // key.
            migrationBuilder.Sql(@"CREATE VIEW [MasterUserView]
AS
SELECT
    Id AS UserId, UserName, Email, LockoutEnabled, LockoutEnd,
    0 AS Id -- This is a placeholder to satisfy the IEntity interface
    FROM AspNetUsers");

            // The inner joins drop users with no role. The left join on claims gives a role with n
            // claims n rows, and a role with none one row with null claim columns. Id is numbered
            // at query time, and rows that share a user and role have no fixed order, so Id can
            // change between queries.
            migrationBuilder.Sql(@"CREATE VIEW [MasterUserRoleView]
AS
    SELECT ROW_NUMBER() OVER(ORDER BY USR.Id,USR_ROLE.RoleId) AS Id,
    USR.Id AS UserId,
    USR_ROLE.RoleId,
    USR.UserName,
    USR.Email AS UserEmail,
    ROLE_CLAIM.ClaimType,
    ROLE_CLAIM.ClaimValue,
    ROLE.Name AS RoleName
    FROM AspNetUsers AS USR
        INNER JOIN AspNetUserRoles AS USR_ROLE
            ON USR_ROLE.UserId = USR.Id
        INNER JOIN AspNetRoles AS ROLE
            ON ROLE.Id = USR_ROLE.RoleId
        LEFT JOIN AspNetRoleClaims AS ROLE_CLAIM
            ON ROLE_CLAIM.RoleId = USR_ROLE.RoleId");

            // QueueId renames DataQueueId; all other columns pass through unchanged.
            migrationBuilder.Sql(@"CREATE VIEW [QueueItemsView]
AS
    SELECT DataQueueId AS 'QueueId', Status, CreationTime, Data, Comment, DeadlineDate,
        ErrorType, ErrorComment, Reference, LastRetryTime, CurrentRetryNumber, ProcessStartTime,
        ProcessEndTime, SlaTotal, SlaTotalFailed, Id
    FROM DataQueueItem");

            // A plain projection of queue id and name.
            migrationBuilder.Sql(@"CREATE VIEW [QueuesView]
AS
    SELECT Id, Name
    FROM DataQueue");

            // Pairs each queue's access group id with the queue id. Queues with no group produce
            // no row.
            migrationBuilder.Sql(@"CREATE VIEW [GroupQueueView]
AS
    SELECT AccessGroupId AS 'ModelGroupsId', Id AS 'QueuesId'
    FROM DataQueue
    WHERE AccessGroupId IS NOT NULL");

            // A plain projection of access group id, name and description.
            migrationBuilder.Sql(@"CREATE VIEW [GroupsView]
AS
    SELECT Id, Name, Description
    FROM AccessGroup");

            // A plain projection of work definitions, without the IsDeleted filter used by
            // TopTasksWidgetView.
            migrationBuilder.Sql(@"CREATE VIEW [TasksView]
AS
    SELECT Id, Name, Description
    FROM WorkDefinition");

            // Renames work item columns: CreationTime to EntryTime, ExecutionStartTime to
            // LastStartTime, WorkDefinitionId to TaskId, WorkStatus to Status, and WorkQueueId to
            // TaskQueueId.
            migrationBuilder.Sql(@"CREATE VIEW [TaskQueueItemsView]
AS
    SELECT Id, CreationTime AS 'EntryTime', ExecutionStartTime AS 'LastStartTime',
        WorkDefinitionId AS 'TaskId', WorkStatus AS 'Status', WorkQueueId AS 'TaskQueueId'
    FROM WorkItem");

            // A plain projection of robot licence id and name.
            migrationBuilder.Sql(@"CREATE VIEW [RobotLicensesView]
AS
    SELECT Id, Name
    FROM RobotLicense");

            // The inner join drops utilisations that no work item references. A utilisation
            // referenced by several work items appears once per item, with the same Id.
            migrationBuilder.Sql(@"CREATE VIEW [LicenseUtilizationsView]
AS
    SELECT LU.Id AS 'Id', RobotLicenseID, UtilizeStartTime, UtilizeEndTime,
       WI.WorkDefinitionId AS 'TaskID'
    FROM LicenseUtilization AS LU
    JOIN WorkItem AS WI ON LU.Id = WI.LicenseUtilizationId");


            #endregion
            

        }

        /// <summary>
        /// No view references another view, so only TopTasksWidgetView must precede the function
        /// drop. Plain DROP statements fail if an object is already gone.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            #region Views

            migrationBuilder.Sql(@"DROP VIEW [LicenseUtilizationsView]");
            migrationBuilder.Sql(@"DROP VIEW [RobotLicensesView]");
            migrationBuilder.Sql(@"DROP VIEW [TaskQueueItemsView]");
            migrationBuilder.Sql(@"DROP VIEW [TasksView]");
            migrationBuilder.Sql(@"DROP VIEW [GroupsView]");
            migrationBuilder.Sql(@"DROP VIEW [GroupQueueView]");
            migrationBuilder.Sql(@"DROP VIEW [QueuesView]");
            migrationBuilder.Sql(@"DROP VIEW [QueueItemsView]");
            migrationBuilder.Sql(@"DROP VIEW [MasterUserView]");
            migrationBuilder.Sql(@"DROP VIEW [MasterUserRoleView]");
            migrationBuilder.Sql(@"DROP VIEW [TopTasksWidgetView]");

            #endregion

            #region Functions

            // The unqualified name resolves against the default schema, just as the unqualified
            // CREATE did.
            migrationBuilder.Sql(@"DROP FUNCTION [fnGetSparkLine12hByWorkDefinitionId]");

            #endregion

        }

    }
}
