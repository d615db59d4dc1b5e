using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Common.AppConfiguration;
using GalmeRo.Common.Extensions;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.MasterMigrations;

[DbContext(typeof(MasterDbContextMsSql))]
[Migration("20250626103604_InitialView")]
[MasterVersion("3.2")]  // this "3.2" means the first version that feature this migrations
public partial class InitialView : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Falls back to dbo when no schema is configured. This value qualifies the sparkline
        // function call below.
        var schemaName = AppConfiguration.GetAppConfiguration().GetSchemaName() ?? "dbo";
        // Created before TopTasksWidgetView, which calls it. Each object goes in its own Sql call
        // because CREATE FUNCTION and CREATE VIEW must each be the only statement in a batch. The
        // result is a JSON-like array of 12 [offset,count] pairs, oldest first:
        // [[-11,c],...,[0,c]]. Offset -k counts items whose end hour-of-day equals the hour k
        // hours ago, limited to the last 12 hours. An hour with no rows still appears with a count
        // of 0 because of the LEFT JOIN. STUFF strips the leading comma. MASTER..spt_values only
        // supplies 12 rows for numbering.
        migrationBuilder.Sql($@"
-- =============================================
-- Author:		Example Author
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
        
        // The schema name has its ] characters doubled so it stays inside the brackets. The scalar
        // function must be schema-qualified to be called. ExecutionEndTime '0001-01-01' marks a
        // run with no end time. Status values 1, 2 and 3 feed the running, failed and success
        // columns. TOP 10 is what allows ORDER BY inside a view.
        migrationBuilder.Sql($@"CREATE VIEW [TopTasksWidgetView]
AS
SELECT TOP 10 t.Id, t.Name, [{schemaName.Replace("]", "]]")}].fnGetSparkLine12hByWorkDefinitionId(t.Id) AS SparklineData, COUNT(th.Id) AS StartsCount,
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


        // Every row gets Id 0, so Id is not unique here. Key rows on UserId.
        migrationBuilder.Sql(@"CREATE VIEW [MasterUserView]
AS
SELECT
    Id AS UserId, UserName, Email, LockoutEnabled, LockoutEnd,
    0 AS Id -- This is a placeholder to satisfy the IEntity interface
    FROM AspNetUsers");

        // The Id is a synthetic row number and shifts when users or roles change. There is one row
        // per role claim. A role with no claims still yields one row, with null ClaimType and
        // ClaimValue.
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

        migrationBuilder.Sql(@"CREATE VIEW [QueueItemsView]
AS
    SELECT DataQueueId AS 'QueueId', Status, CreationTime, Data, Comment, DeadlineDate,
        ErrorType, ErrorComment, Reference, LastRetryTime, CurrentRetryNumber, ProcessStartTime,
        ProcessEndTime, SlaTotal, SlaTotalFailed, Id
    FROM DataQueueItem");

        migrationBuilder.Sql(@"CREATE VIEW [QueuesView]
AS
    SELECT Id, Name
    FROM DataQueue");

        // Queues without an access group are excluded.
        migrationBuilder.Sql(@"CREATE VIEW [GroupQueueView]
AS
    SELECT AccessGroupId AS 'ModelGroupsId', Id AS 'QueuesId'
    FROM DataQueue
    WHERE AccessGroupId IS NOT NULL");

        migrationBuilder.Sql(@"CREATE VIEW [GroupsView]
AS
    SELECT Id, Name, Description
    FROM AccessGroup");

        migrationBuilder.Sql(@"CREATE VIEW [TasksView]
AS
    SELECT Id, Name, Description
    FROM WorkDefinition");

        migrationBuilder.Sql(@"CREATE VIEW [TaskQueueItemsView]
AS
    SELECT Id, CreationTime AS 'EntryTime', ExecutionStartTime AS 'LastStartTime',
        WorkDefinitionId AS 'TaskId', WorkStatus AS 'Status', WorkQueueId AS 'TaskQueueId'
    FROM WorkItem");

        migrationBuilder.Sql(@"CREATE VIEW [RobotLicensesView]
AS
    SELECT Id, Name
    FROM RobotLicense");

        // The inner join drops utilizations that have no linked WorkItem. A utilization shared by
        // several work items appears once per item.
        migrationBuilder.Sql(@"CREATE VIEW [LicenseUtilizationsView]
AS
    SELECT LU.Id AS 'Id', RobotLicenseID, UtilizeStartTime, UtilizeEndTime,
       WI.WorkDefinitionId AS 'TaskID'
    FROM LicenseUtilization AS LU
    JOIN WorkItem AS WI ON LU.Id = WI.LicenseUtilizationId");
    }

    /// <summary>
    /// Views are dropped before the function, because TopTasksWidgetView depends on it.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.Sql("DROP VIEW [LicenseUtilizationsView]");

        migrationBuilder.Sql("DROP VIEW [RobotLicensesView]");

        migrationBuilder.Sql("DROP VIEW [TaskQueueItemsView]");

        migrationBuilder.Sql("DROP VIEW [TasksView]");

        migrationBuilder.Sql("DROP VIEW [GroupsView]");

        migrationBuilder.Sql("DROP VIEW [GroupQueueView]");

        migrationBuilder.Sql("DROP VIEW [QueuesView]");

        migrationBuilder.Sql("DROP VIEW [QueueItemsView]");

        migrationBuilder.Sql("DROP VIEW [MasterUserView]");

        migrationBuilder.Sql("DROP VIEW [MasterUserRoleView]");
        
        migrationBuilder.Sql("DROP VIEW [TopTasksWidgetView]");
        
        migrationBuilder.Sql("DROP FUNCTION [fnGetSparkLine12hByWorkDefinitionId]");
    }
}
