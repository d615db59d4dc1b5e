using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Common.Extensions;
using GalmeRo.Infrastructure.Attributes;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations;

/// <summary>
/// Виправлення статусів WorkStatus у TopTasksWidgetView:
/// старі значення (Running=1, Completed=3, Failed=2) були неправильними.
/// Нові значення: Running=2, Failed=3, Completed=4.
/// </summary>
[DbContext(typeof(Data.MasterDbContextMsSql))]
[MasterVersion("3.2")]
[Migration("20260323172001_Fix_TopTasksWidgetView_WorkStatus_Values")]
public partial class Fix_TopTasksWidgetView_WorkStatus_Values : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        var appConfiguration = Common.AppConfiguration.AppConfiguration.GetAppConfiguration();
        // With no configured schema, the sparkline function is looked up in dbo.
        var schemaName = appConfiguration.GetSchemaName() ?? "dbo";
        // Plain CREATE VIEW fails if the view already exists, so dropping first lets this step run
        // either way.
        migrationBuilder.Sql("DROP VIEW IF EXISTS [TopTasksWidgetView]");
        // CREATE VIEW must be the first statement in its batch, so it runs in its own Sql call
        // after the drop. Only the sparkline function gets the schema prefix. The view and tables
        // resolve through the connection's default schema. StartsCount comes from the LEFT JOIN,
        // so a definition with no runs in the last 12 hours can still appear, with 0. AvgTimeSec
        // averages whole seconds of successful runs as an integer: runs of 10 and 15 seconds give
        // 12, and no such runs give 0. Rows with a NULL WorkStatus fall into no count. Ties at the
        // tenth place are cut arbitrarily.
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

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        var appConfiguration = Common.AppConfiguration.AppConfiguration.GetAppConfiguration();
        var schemaName = appConfiguration.GetSchemaName() ?? "dbo";
        migrationBuilder.Sql("DROP VIEW IF EXISTS [TopTasksWidgetView]");
        // Restores the earlier codes (Running=1, Failed=2, Completed=3) and the '0001-01-01'
        // end-time marker for unfinished runs in place of NULL.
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
