using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Common.AppConfiguration;
using GalmeRo.Common.Extensions;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations
{
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20260323172001_Fix_TopTasksWidgetView_WorkStatus_Values")]
    public partial class Fix_TopTasksWidgetView_WorkStatus_Values : Migration
    {
        /// <summary>
        /// TOP 10 with ORDER BY StartsCount DESC keeps definitions with zero starts in the last 12
        /// hours, because the LEFT JOIN yields them with a count of 0; ties are cut arbitrarily.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The schema name is spliced into the SQL text to qualify the sparkline function; the
            // view's tables stay unqualified and resolve by the default schema.
            string schemaName = AppConfiguration.GetAppConfiguration().GetSchemaName() ?? "dbo";

            // CREATE VIEW must be the only statement in its batch, so the drop runs as a separate
            // Sql call first; IF EXISTS lets it run when the view is absent.
            migrationBuilder.Sql(@"DROP VIEW IF EXISTS [TopTasksWidgetView]");
            // Up recreates the view with running = WorkStatus 2 and a null end time, success = 4,
            // failed = 3, and "other" excluding all three; Down restores the prior codes and
            // sentinel checks.
            migrationBuilder.Sql(@"CREATE VIEW [TopTasksWidgetView]
AS
SELECT TOP 10 t.Id, t.Name, " + schemaName + @".fnGetSparkLine12hByWorkDefinitionId(t.Id) AS SparklineData, COUNT(th.Id) AS StartsCount,
      (SELECT COUNT(Id) AS Expr1
       FROM      WorkItem
       WHERE   (ExecutionStartTime > DATEADD(HOUR, - 12, GETUTCDATE())) AND (WorkDefinitionId = t.Id) AND (ExecutionEndTime IS NULL) AND (WorkStatus = 2)) AS RunningCount,
      (SELECT COUNT(Id) AS Expr1
       FROM      WorkItem AS WorkItem_4
       WHERE   (ExecutionStartTime > DATEADD(HOUR, - 12, GETUTCDATE())) AND (WorkDefinitionId = t.Id) AND (ExecutionEndTime IS NOT NULL) AND (WorkStatus = 4)) AS SuccessCount,
      (SELECT COUNT(Id) AS Expr1
       FROM      WorkItem AS WorkItem_3
       WHERE   (ExecutionStartTime > DATEADD(HOUR, - 12, GETUTCDATE())) AND (WorkDefinitionId = t.Id) AND (ExecutionEndTime IS NOT NULL) AND (WorkStatus = 3)) AS FailedCount,
      (SELECT COUNT(Id) AS Expr1
       FROM      WorkItem AS WorkItem_2
       WHERE   (ExecutionStartTime > DATEADD(HOUR, - 12, GETUTCDATE())) AND (WorkDefinitionId = t.Id) AND (WorkStatus <> 2) AND (WorkStatus <> 3) AND (WorkStatus <> 4)) AS OtherStatusCount,
      (SELECT COALESCE (AVG(DATEDIFF(Second, ExecutionStartTime, ExecutionEndTime)), 0) AS Expr1
       FROM      WorkItem AS WorkItem_1
       WHERE   (ExecutionStartTime > DATEADD(HOUR, - 12, GETUTCDATE())) AND (WorkDefinitionId = t.Id) AND (ExecutionEndTime IS NOT NULL) AND (WorkStatus = 4)) AS AvgTimeSec
FROM     WorkDefinition AS t LEFT OUTER JOIN
  WorkItem AS th ON th.WorkDefinitionId = t.Id AND th.ExecutionStartTime > DATEADD(HOUR, - 12, GETUTCDATE())
WHERE  (t.IsDeleted = 0)
GROUP BY t.Id, t.Name
ORDER BY StartsCount DESC");
        }

        /// <summary>
        /// Down has to rebuild the whole view because a view body cannot be partially altered.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            string schemaName = AppConfiguration.GetAppConfiguration().GetSchemaName() ?? "dbo";

            migrationBuilder.Sql(@"DROP VIEW IF EXISTS [TopTasksWidgetView]");
            // The restored view treats '0001-01-01' as "not finished", so its counts only match
            // rows written with that sentinel rather than a null end time.
            migrationBuilder.Sql(@"CREATE VIEW [TopTasksWidgetView]
AS
SELECT TOP 10 t.Id, t.Name, " + schemaName + @".fnGetSparkLine12hByWorkDefinitionId(t.Id) AS SparklineData, COUNT(th.Id) AS StartsCount,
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
        }
    }
}
