namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;
    using Microsoft.Extensions.DependencyInjection;
    using GalmeRo.Common.AppConfiguration;
    using GalmeRo.Common.Extensions;
    using GalmeRo.Infrastructure.Attributes;
    using GalmeRo.Infrastructure.Data;

    /// <inheritdoc />
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20250626104218_InitialView")]
    public partial class InitialView : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The schema name is spliced into the TopTasksWidgetView SQL to qualify the sparkline
            // function call; when no schema is configured, "public" is used.
            var schemaName = AppConfiguration.GetAppConfiguration().GetSchemaName() ?? "public";

            ///Function
            migrationBuilder.Sql(@"CREATE FUNCTION fngetsparkline12hbyWorkDefinitionId(
   ""WorkDefinitionId"" bigint DEFAULT 0)
    RETURNS text
    LANGUAGE 'plpgsql'
    COST 10
    IMMUTABLE SECURITY DEFINER PARALLEL UNSAFE
AS $BODY$
DECLARE
    strresult text;
    v_WorkDefinitionId bigint := ""WorkDefinitionId"";
BEGIN
   with cte as
    (
       SELECT  *
       FROM generate_series(0, 11) num
    )

   select '[' || string_agg('[' || t1.""hour"" ||','||t1.""cnt"" || ']',',') || ']'  into strresult
   from
       (select
           cast(-cte.num as varchar) as hour
           ,cast(COUNT(th.""Id"") as varchar) as cnt
       from cte
       left join ""WorkItem"" th on
           Date_PART('hour',th.""ExecutionEndTime"" at time zone 'utc') = date_part('hour', now()  at time zone 'utc' - interval '1 hour' * cte.num )
           and th.""WorkDefinitionId""=v_WorkDefinitionId
           and th.""ExecutionEndTime"" > now() - interval '1 hour' * 12
       group by cte.num
       order by cte.num desc) t1;

   RETURN strresult;
END;
$BODY$;", suppressTransaction: false);

            /// <summary>
            /// Создание представления "TopTasksWidgetView".
            /// </summary>
            migrationBuilder.Sql(
                $@"CREATE OR REPLACE VIEW ""TopTasksWidgetView""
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
ORDER BY (count(th.""Id"")) DESC, t.""Id""
LIMIT 10;");

            /// <summary>
            /// Создание представления "MasterUserView".
            /// </summary>
            migrationBuilder.Sql(
                $@"CREATE OR REPLACE VIEW ""MasterUserView""
AS
SELECT u.""Id"" as ""UserId"",
    u.""UserName"" as ""UserName"",
    u.""Email"" as ""Email"",
    u.""LockoutEnabled"" as ""LockoutEnabled"",
    u.""LockoutEnd"" as ""LockoutEnd"",
    0 as ""Id"" -- This is a placeholder to satisfy the IEntity interface
FROM ""AspNetUsers"" u;");

            /// <summary>
            /// Создание представления "MasterUserRoleView".
            /// </summary>
            migrationBuilder.Sql(
                $@"CREATE OR REPLACE VIEW ""MasterUserRoleView""
AS
    SELECT
        ROW_NUMBER() OVER(
            ORDER BY
            USR.""Id"",USR_ROLE.""RoleId""
        ) AS ""Id"",
        USR.""Id"" AS ""UserId"",
        USR_ROLE.""RoleId"",
        USR.""UserName"" as ""UserName"",
        USR.""Email"" AS ""UserEmail"",
        ROLE_CLAIM.""ClaimType"" as ""ClaimType"",
        ROLE_CLAIM.""ClaimValue"" as ""ClaimValue"",
        RLE.""Name"" AS ""RoleName""
    FROM ""AspNetUsers"" USR
        INNER JOIN ""AspNetUserRoles"" USR_ROLE ON USR_ROLE.""UserId"" = USR.""Id""
    INNER JOIN ""AspNetRoles"" RLE ON RLE.""Id"" = USR_ROLE.""RoleId""
    LEFT JOIN ""AspNetRoleClaims"" ROLE_CLAIM ON ROLE_CLAIM.""RoleId"" = USR_ROLE.""RoleId"";");

            // QueueItemsView renames DataQueueItem.DataQueueId to QueueId; callers filter on
            // QueueId, not on the table's column name.
            migrationBuilder.Sql(@"CREATE VIEW ""QueueItemsView""
AS SELECT
        ""DataQueueId"" AS ""QueueId"",
        ""Status"",
        ""CreationTime"",
        ""Data"",
        ""Comment"",
        ""DeadlineDate"",
        ""ErrorType"",
        ""ErrorComment"",
        ""Reference"",
        ""LastRetryTime"",
        ""CurrentRetryNumber"",
        ""ProcessStartTime"",
        ""ProcessEndTime"",
        ""SlaTotal"",
        ""SlaTotalFailed"",
        ""Id""
    FROM ""DataQueueItem""");

            // QueuesView, GroupsView, TasksView and RobotLicensesView each expose only the Id and
            // name-style columns of their base table.
            migrationBuilder.Sql(@"CREATE VIEW ""QueuesView""
AS
    SELECT ""Id"", ""Name""
    FROM ""DataQueue""");

            // The rows of this view pair an access group with a queue, using the column names
            // ModelGroupsId and QueuesId. Queues with no access group are excluded, so a queue has
            // at most one row here.
            migrationBuilder.Sql(@"CREATE VIEW ""GroupQueueView""
AS
    SELECT ""AccessGroupId"" AS ""ModelGroupsId"", ""Id"" AS ""QueuesId""
    FROM ""DataQueue""
    WHERE ""AccessGroupId"" IS NOT NULL");

            migrationBuilder.Sql(@"CREATE VIEW ""GroupsView""
AS
    SELECT ""Id"", ""Name"", ""Description""
    FROM ""AccessGroup""");

            migrationBuilder.Sql(@"CREATE VIEW ""TasksView""
AS
    SELECT ""Id"", ""Name"", ""Description""
    FROM ""WorkDefinition""");

            // TaskQueueItemsView exposes WorkItem under task-oriented names, for example
            // ExecutionStartTime becomes LastStartTime and WorkDefinitionId becomes TaskId.
            migrationBuilder.Sql(@"CREATE VIEW ""TaskQueueItemsView""
AS
    SELECT
        ""Id"" AS ""Id"",
        ""CreationTime"" AS ""EntryTime"",
        ""ExecutionStartTime"" AS ""LastStartTime"",
        ""WorkDefinitionId"" AS ""TaskId"",
        ""WorkStatus"" AS ""Status"",
        ""WorkQueueId"" AS ""TaskQueueId""
    FROM ""WorkItem""");

            migrationBuilder.Sql(@"CREATE VIEW ""RobotLicensesView""
AS
    SELECT ""Id"", ""Name""
    FROM ""RobotLicense""");

            // The inner join keeps only license utilizations that a work item references. A
            // utilization shared by several work items produces one row per work item, each with
            // the same Id.
            migrationBuilder.Sql(@"CREATE VIEW ""LicenseUtilizationsView""
AS
    SELECT
       ""LU"".""Id"" AS ""Id"",
       ""RobotLicenseId"",
       ""UtilizeStartTime"",
       ""UtilizeEndTime"",
       ""WI"".""WorkDefinitionId"" AS ""TaskID""
    FROM ""LicenseUtilization"" AS ""LU""
    JOIN ""WorkItem"" AS ""WI"" ON ""LU"".""Id"" = ""WI"".""LicenseUtilizationId""");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each view is dropped without IF EXISTS, so a view missing at downgrade time makes
            // its DROP, and with it the downgrade, fail.
            migrationBuilder.Sql(@"DROP VIEW ""LicenseUtilizationsView""");
            migrationBuilder.Sql(@"DROP VIEW ""RobotLicensesView""");
            migrationBuilder.Sql(@"DROP VIEW ""TaskQueueItemsView""");
            migrationBuilder.Sql(@"DROP VIEW ""TasksView""");

            migrationBuilder.Sql(@"DROP VIEW ""GroupsView""");
            migrationBuilder.Sql(@"DROP VIEW ""GroupQueueView""");
            migrationBuilder.Sql(@"DROP VIEW ""QueuesView""");
            migrationBuilder.Sql(@"DROP VIEW ""QueueItemsView""");

            migrationBuilder.Sql(@"DROP VIEW ""MasterUserView""");
            migrationBuilder.Sql(@"DROP VIEW ""MasterUserRoleView""");
            // The widget view calls the sparkline function, so it has to be dropped before the
            // function is dropped below.
            migrationBuilder.Sql(@"DROP VIEW ""TopTasksWidgetView""");

            // The bigint signature has to match the function's parameter list, because PostgreSQL
            // looks up a function to drop by both name and argument types.
            migrationBuilder.Sql(@"DROP FUNCTION fngetsparkline12hbyWorkDefinitionId(bigint)");
        }
    }
}
