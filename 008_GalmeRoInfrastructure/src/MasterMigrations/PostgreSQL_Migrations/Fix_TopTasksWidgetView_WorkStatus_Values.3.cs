using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Common.AppConfiguration;
using GalmeRo.Common.Extensions;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20260323175022_Fix_TopTasksWidgetView_WorkStatus_Values")]
    public partial class Fix_TopTasksWidgetView_WorkStatus_Values : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // CREATE OR REPLACE VIEW cannot rename or retype existing view columns, so the old
            // view is dropped first. IF EXISTS lets this run on a database that never had the
            // view.
            migrationBuilder.Sql(@"DROP VIEW IF EXISTS ""TopTasksWidgetView"";", suppressTransaction: false);

            // The configuration is read when the migration runs, so the schema name is baked into
            // the view text at that moment.
            var config = AppConfiguration.GetAppConfiguration();
            // Only the sparkline function call is schema-qualified. The tables are unqualified and
            // resolve through the connection's search_path. A null schema name falls back to
            // "public".
            var schemaName = config.GetSchemaName() ?? "public";

            // The codes used are 2 for running, 3 for failed and 4 for succeeded. OtherStatusCount
            // excludes all three, so each item in the window lands in at most one of those counts.
            // A running item must also have a null ExecutionEndTime, and finished counts require a
            // non-null one. Every count looks back twelve hours from now(). The LEFT JOIN keeps
            // definitions that have no recent items, and count(th."Id") gives them 0 starts.
            // COALESCE turns a missing average into 0 when nothing succeeded. Rows are ordered by
            // most starts, with ties broken by Id.
            migrationBuilder.Sql($@"CREATE OR REPLACE VIEW ""TopTasksWidgetView""
AS
SELECT t.""Id"",
   t.""Name"",
   {schemaName}.fngetsparkline12hbyWorkDefinitionId(t.""Id"") AS ""SparklineData"",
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
   ( SELECT COALESCE(avg(EXTRACT(seconds FROM WorkItem_1.""ExecutionEndTime"" - WorkItem_1.""ExecutionStartTime"")), 0)::integer AS expr1
          FROM ""WorkItem"" WorkItem_1
         WHERE WorkItem_1.""ExecutionStartTime"" > now() - interval '1 hour' * 12 AND WorkItem_1.""WorkDefinitionId"" = t.""Id"" AND WorkItem_1.""ExecutionEndTime"" IS NOT NULL AND WorkItem_1.""WorkStatus"" = 4) AS ""AvgTimeSec""
  FROM ""WorkDefinition"" t
  LEFT JOIN ""WorkItem"" th ON th.""WorkDefinitionId"" = t.""Id"" AND th.""ExecutionStartTime"" > now() - interval '1 hour' * 12
WHERE t.""IsDeleted"" = false
GROUP BY t.""Id"", t.""Name""
ORDER BY (count(th.""Id"")) DESC, t.""Id""", suppressTransaction: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The view is dropped before it is recreated, for the same column-shape reason as in
            // Up.
            migrationBuilder.Sql(@"DROP VIEW IF EXISTS ""TopTasksWidgetView"";", suppressTransaction: false);

            // The schema name is resolved the same way as in Up, so the function reference
            // matches.
            var config = AppConfiguration.GetAppConfiguration();
            var schemaName = config.GetSchemaName() ?? "public";

            // This restores the earlier codes: 1 for running, 3 for success and 2 for failed.
            // OtherStatusCount excludes only 2 and 3. Instead of null checks, end times are
            // compared against the sentinel '0001-01-02', where an earlier value counts as not yet
            // ended.
            migrationBuilder.Sql($@"CREATE OR REPLACE VIEW ""TopTasksWidgetView""
AS
SELECT t.""Id"",
   t.""Name"",
   {schemaName}.fngetsparkline12hbyWorkDefinitionId(t.""Id"") AS ""SparklineData"",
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
   ( SELECT COALESCE(avg(EXTRACT(seconds FROM WorkItem_1.""ExecutionEndTime"" - WorkItem_1.""ExecutionStartTime"")), 0)::integer AS expr1
          FROM ""WorkItem"" WorkItem_1
         WHERE WorkItem_1.""ExecutionStartTime"" > now() - interval '1 hour' * 12 AND WorkItem_1.""WorkDefinitionId"" = t.""Id"" AND WorkItem_1.""ExecutionEndTime"" > '0001-01-02 00:00:00'::timestamp without time zone AND WorkItem_1.""WorkStatus"" = 3) AS ""AvgTimeSec""
  FROM ""WorkDefinition"" t
  LEFT JOIN ""WorkItem"" th ON th.""WorkDefinitionId"" = t.""Id"" AND th.""ExecutionStartTime"" > now() - interval '1 hour' * 12
WHERE t.""IsDeleted"" = false
GROUP BY t.""Id"", t.""Name""
ORDER BY (count(th.""Id"")) DESC, t.""Id""", suppressTransaction: false);
        }
    }
}
