/*
 * Replaces the PostgreSQL view TopTasksWidgetView, which gives one row per non-deleted
 * WorkDefinition with counts and timings of its WorkItems started in the last 12 hours. Up
 * rebuilds the view to read status 2 as running, 3 as failed and 4 as success, and to treat a NULL
 * ExecutionEndTime as not finished. Down restores the earlier definition, where 1 is running, 2
 * failed and 3 success, and an end time is compared against the 0001-01-02 timestamp.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using Microsoft.EntityFrameworkCore.Infrastructure;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
	[MasterVersion("3.2")]
	[DbContext(typeof(MasterDbContextPostgreSql))]
	[Migration("20260323175022_Fix_TopTasksWidgetView_WorkStatus_Values")]
	public partial class Fix_TopTasksWidgetView_WorkStatus_Values : Microsoft.EntityFrameworkCore.Migrations.Migration
	{
		/// <inheritdoc />
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The view is dropped first so the CREATE does not rely on PostgreSQL's rule that a
			// replaced view must keep its existing columns and types.
			migrationBuilder.Sql("DROP VIEW IF EXISTS \"TopTasksWidgetView\";");
			// The schema name from app configuration falls back to "public" when null. It
			// qualifies only the sparkline function. The view and its tables stay unqualified and
			// resolve through the connection's search_path.
			var schema = Common.Extensions.ConfigExtensions.GetSchemaName(Common.AppConfiguration.AppConfiguration.GetAppConfiguration()) ?? "public";
			// The LEFT JOIN keeps definitions with no recent items, and count(th.Id) gives them a
			// StartsCount of 0. Rows sort by StartsCount descending, then by Id. OtherStatusCount
			// ignores end time, and its <> tests drop rows whose status is NULL. AvgTimeSec
			// averages the seconds between start and end over successful items: runs of 10, 11 and
			// 15 seconds give 12, and no successes gives 0 through COALESCE.
			migrationBuilder.Sql($@"CREATE OR REPLACE VIEW ""TopTasksWidgetView""
AS
SELECT t.""Id"",
   t.""Name"",
   {schema}.fngetsparkline12hbyWorkDefinitionId(t.""Id"") AS ""SparklineData"",
   count(th.""Id"") AS ""StartsCount"",
   ( SELECT count(""WorkItem"".""Id"") AS expr1
          FROM ""WorkItem""
         WHERE ""WorkItem"".""ExecutionStartTime"" > now() - interval '1 hour' * 12 AND ""WorkItem"".""WorkDefinitionId"" = t.""Id"" AND ""WorkItem"".""ExecutionEndTime"" IS NULL AND ""WorkItem"".""WorkStatus"" = 2) AS ""RunningCount"",
   ( SELECT count(WorkItem_4.""Id"") AS expr1
          FROM ""WorkItem"" WorkItem_4
         WHERE WorkItem_4.""ExecutionStartTime"" > now() - interval '1 hour' * 12 AND WorkItem_4.""WorkDefinitionId"" = t.""Id"" AND WorkItem_4.""ExecutionEndTime"" IS NOT NULL AND WorkItem_4.""WorkStatus"" = 4) AS ""SuccessCount"",
   ( SELECT count(WorkItem_3.""Id"") AS expr1
          FROM ""WorkItem"" WorkItem_3
         WHERE WorkItem_3.""ExecutionStartTime"" > now() - interval '1 hour' * 12 AND WorkItem_3.""WorkDefinitionId"" = t.""Id"" AND WorkItem_3.""ExecutionEndTime"" IS NOT NULL AND WorkItem_3.""WorkStatus"" = 3) AS ""FailedCount"",
   ( SELECT count(WorkItem_2.""Id"") AS expr1
          FROM ""WorkItem"" WorkItem_2
         WHERE WorkItem_2.""ExecutionStartTime"" > now() - interval '1 hour' * 12 AND WorkItem_2.""WorkDefinitionId"" = t.""Id"" AND WorkItem_2.""WorkStatus"" <> 2 AND WorkItem_2.""WorkStatus"" <> 3 AND WorkItem_2.""WorkStatus"" <> 4) AS ""OtherStatusCount"",
   ( SELECT COALESCE(avg(EXTRACT(epoch FROM WorkItem_1.""ExecutionEndTime"" - WorkItem_1.""ExecutionStartTime"")), 0)::integer AS expr1
          FROM ""WorkItem"" WorkItem_1
         WHERE WorkItem_1.""ExecutionStartTime"" > now() - interval '1 hour' * 12 AND WorkItem_1.""WorkDefinitionId"" = t.""Id"" AND WorkItem_1.""ExecutionEndTime"" IS NOT NULL AND WorkItem_1.""WorkStatus"" = 4) AS ""AvgTimeSec""
  FROM ""WorkDefinition"" t
  LEFT JOIN ""WorkItem"" th ON th.""WorkDefinitionId"" = t.""Id"" AND th.""ExecutionStartTime"" > now() - interval '1 hour' * 12
WHERE t.""IsDeleted"" = false
GROUP BY t.""Id"", t.""Name""
ORDER BY (count(th.""Id"")) DESC, t.""Id""");
		}

		/// <inheritdoc />
		protected override void Down(MigrationBuilder migrationBuilder)
		{
			// Down drops the view first for the same reason as Up.
			migrationBuilder.Sql("DROP VIEW IF EXISTS \"TopTasksWidgetView\";");
			// This resolves the schema the same way Up does, so the restored view calls the same
			// function.
			var schema = Common.Extensions.ConfigExtensions.GetSchemaName(Common.AppConfiguration.AppConfiguration.GetAppConfiguration()) ?? "public";
			// Here an item counts as running only with status 1 and an end time before 0001-01-02.
			// It counts as success (3) or failed (2) only with an end time after that date.
			// OtherStatusCount excludes just statuses 2 and 3, so status 1 rows fall into it as
			// well.
			migrationBuilder.Sql($@"CREATE OR REPLACE VIEW ""TopTasksWidgetView""
AS
SELECT t.""Id"",
   t.""Name"",
   {schema}.fngetsparkline12hbyWorkDefinitionId(t.""Id"") AS ""SparklineData"",
   count(th.""Id"") AS ""StartsCount"",
   ( SELECT count(""WorkItem"".""Id"") AS expr1
          FROM ""WorkItem""
         WHERE ""WorkItem"".""ExecutionStartTime"" > now() - interval '1 hour' * 12 AND ""WorkItem"".""WorkDefinitionId"" = t.""Id"" AND ""WorkItem"".""ExecutionEndTime"" < '0001-01-02 00:00:00'::timestamp without time zone AND ""WorkItem"".""WorkStatus"" = 1) AS ""RunningCount"",
   ( SELECT count(WorkItem_4.""Id"") AS expr1
          FROM ""WorkItem"" WorkItem_4
         WHERE WorkItem_4.""ExecutionStartTime"" > now() - interval '1 hour' * 12 AND WorkItem_4.""WorkDefinitionId"" = t.""Id"" AND WorkItem_4.""ExecutionEndTime"" > '0001-01-02 00:00:00'::timestamp without time zone AND WorkItem_4.""WorkStatus"" = 3) AS ""SuccessCount"",
   ( SELECT count(WorkItem_3.""Id"") AS expr1
          FROM ""WorkItem"" WorkItem_3
         WHERE WorkItem_3.""ExecutionStartTime"" > now() - interval '1 hour' * 12 AND WorkItem_3.""WorkDefinitionId"" = t.""Id"" AND WorkItem_3.""ExecutionEndTime"" > '0001-01-02 00:00:00'::timestamp without time zone AND WorkItem_3.""WorkStatus"" = 2) AS ""FailedCount"",
   ( SELECT count(WorkItem_2.""Id"") AS expr1
          FROM ""WorkItem"" WorkItem_2
         WHERE WorkItem_2.""ExecutionStartTime"" > now() - interval '1 hour' * 12 AND WorkItem_2.""WorkDefinitionId"" = t.""Id"" AND WorkItem_2.""WorkStatus"" <> 2 AND WorkItem_2.""WorkStatus"" <> 3) AS ""OtherStatusCount"",
   ( SELECT COALESCE(avg(EXTRACT(epoch FROM WorkItem_1.""ExecutionEndTime"" - WorkItem_1.""ExecutionStartTime"")), 0)::integer AS expr1
          FROM ""WorkItem"" WorkItem_1
         WHERE WorkItem_1.""ExecutionStartTime"" > now() - interval '1 hour' * 12 AND WorkItem_1.""WorkDefinitionId"" = t.""Id"" AND WorkItem_1.""ExecutionEndTime"" > '0001-01-02 00:00:00'::timestamp without time zone AND WorkItem_1.""WorkStatus"" = 3) AS ""AvgTimeSec""
  FROM ""WorkDefinition"" t
  LEFT JOIN ""WorkItem"" th ON th.""WorkDefinitionId"" = t.""Id"" AND th.""ExecutionStartTime"" > now() - interval '1 hour' * 12
WHERE t.""IsDeleted"" = false
GROUP BY t.""Id"", t.""Name""
ORDER BY (count(th.""Id"")) DESC, t.""Id""");
		}
	}
}
