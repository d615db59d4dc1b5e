/*
 * Creates the PostgreSQL reporting views and the sparkline helper function for the master database
 * on upgrade, and drops them again on downgrade. Up runs in dependency order: the function is
 * created first because TopTasksWidgetView calls it by its schema-qualified name, and Down removes
 * that view before the function. Each statement passes false for suppressTransaction, so EF Core
 * runs them inside the migration transaction. Statements using plain CREATE fail if the object
 * already exists, while the CREATE OR REPLACE ones overwrite it.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Common.AppConfiguration;
using GalmeRo.Common.Extensions;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    /// <inheritdoc />
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(MasterDbContextPostgreSql))]
    [Microsoft.EntityFrameworkCore.Migrations.Migration("20250626104218_InitialView")]
    [MasterVersionAttribute("3.2")]
    public partial class InitialView : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A null schema name from configuration falls back to "public". The value is spliced
            // into both the function's search_path and the view's qualified function call, so the
            // two must agree.
            var schema = AppConfiguration.GetAppConfiguration()
                .GetSchemaName() ?? "public";

            // Returns a JSON-like array of twelve [hourOffset,count] pairs, ordered from -11 to 0.
            // For each offset n in 0..11, it counts the definition's WorkItems whose UTC end hour
            // matches the hour of now minus n hours, limited to items that ended within the last
            // 12 hours. For example, three items ending in the current hour and none earlier give
            // "[[-11,0],...,[-1,0],[0,3]]". The LEFT JOIN keeps empty hours as 0. SET search_path
            // pins table lookups to the configured schema while the function runs as its definer.
            migrationBuilder.Sql("CREATE FUNCTION fngetsparkline12hbyWorkDefinitionId(\r\n   \"WorkDefinitionId\" bigint DEFAULT 0)\r\n    RETURNS text\r\n    LANGUAGE 'plpgsql'\r\n    COST 10\r\n    IMMUTABLE SECURITY DEFINER SET search_path = " + schema + ", pg_temp PARALLEL UNSAFE\r\nAS $BODY$\r\nDECLARE\r\n    strresult text;\r\n    v_WorkDefinitionId bigint := \"WorkDefinitionId\";\r\nBEGIN\r\n   with cte as\r\n    (\r\n       SELECT  *\r\n       FROM generate_series(0, 11) num\r\n    )\r\n\r\n   select '[' || string_agg('[' || t1.\"hour\" ||','||t1.\"cnt\" || ']',',') || ']'  into strresult\r\n   from\r\n       (select\r\n           cast(-cte.num as varchar) as hour\r\n           ,cast(COUNT(th.\"Id\") as varchar) as cnt\r\n       from cte\r\n       left join \"WorkItem\" th on\r\n           Date_PART('hour',th.\"ExecutionEndTime\" at time zone 'utc') = date_part('hour', now()  at time zone 'utc' - interval '1 hour' * cte.num )\r\n           and th.\"WorkDefinitionId\"=v_WorkDefinitionId\r\n           and th.\"ExecutionEndTime\" > now() - interval '1 hour' * 12\r\n       group by cte.num\r\n       order by cte.num desc) t1;\r\n\r\n   RETURN strresult;\r\nEND;\r\n$BODY$;", false);
            // Lists at most 10 non-deleted definitions, ranked by how many of their WorkItems
            // started in the last 12 hours, with ties broken by Id. The LEFT JOIN keeps
            // definitions with no recent starts, which get StartsCount 0. An ExecutionEndTime
            // before 0001-01-02 is treated as "not ended". RunningCount requires that together
            // with status 1. SuccessCount and FailedCount require an ended item with status 3 or
            // 2. OtherStatusCount includes every status except 2 and 3, whether or not the item
            // has ended. AvgTimeSec is the mean number of seconds from start to end over the
            // successes, or 0 when there are none.
            migrationBuilder.Sql("CREATE OR REPLACE VIEW \"TopTasksWidgetView\"\r\nAS\r\nSELECT t.\"Id\",\r\n   t.\"Name\",\r\n   " + schema + ".fngetsparkline12hbyWorkDefinitionId(t.\"Id\") AS \"SparklineData\",\r\n   count(th.\"Id\") AS \"StartsCount\",\r\n   ( SELECT count(\"WorkItem\".\"Id\") AS expr1\r\n          FROM \"WorkItem\"\r\n         WHERE \"WorkItem\".\"ExecutionStartTime\" > now() - interval '1 hour' * 12 AND \"WorkItem\".\"WorkDefinitionId\" = t.\"Id\" AND \"WorkItem\".\"ExecutionEndTime\" < '0001-01-02 00:00:00'::timestamp without time zone AND \"WorkItem\".\"WorkStatus\" = 1) AS \"RunningCount\",\r\n   ( SELECT count(WorkItem_4.\"Id\") AS expr1\r\n          FROM \"WorkItem\" WorkItem_4\r\n         WHERE WorkItem_4.\"ExecutionStartTime\" > now() - interval '1 hour' * 12 AND WorkItem_4.\"WorkDefinitionId\" = t.\"Id\" AND WorkItem_4.\"ExecutionEndTime\" > '0001-01-02 00:00:00'::timestamp without time zone AND WorkItem_4.\"WorkStatus\" = 3) AS \"SuccessCount\",\r\n   ( SELECT count(WorkItem_3.\"Id\") AS expr1\r\n          FROM \"WorkItem\" WorkItem_3\r\n         WHERE WorkItem_3.\"ExecutionStartTime\" > now() - interval '1 hour' * 12 AND WorkItem_3.\"WorkDefinitionId\" = t.\"Id\" AND WorkItem_3.\"ExecutionEndTime\" > '0001-01-02 00:00:00'::timestamp without time zone AND WorkItem_3.\"WorkStatus\" = 2) AS \"FailedCount\",\r\n   ( SELECT count(WorkItem_2.\"Id\") AS expr1\r\n          FROM \"WorkItem\" WorkItem_2\r\n         WHERE WorkItem_2.\"ExecutionStartTime\" > now() - interval '1 hour' * 12 AND WorkItem_2.\"WorkDefinitionId\" = t.\"Id\" AND WorkItem_2.\"WorkStatus\" <> 2 AND WorkItem_2.\"WorkStatus\" <> 3) AS \"OtherStatusCount\",\r\n   ( SELECT COALESCE(avg(EXTRACT(epoch FROM WorkItem_1.\"ExecutionEndTime\" - WorkItem_1.\"ExecutionStartTime\")), 0)::integer AS expr1\r\n          FROM \"WorkItem\" WorkItem_1\r\n         WHERE WorkItem_1.\"ExecutionStartTime\" > now() - interval '1 hour' * 12 AND WorkItem_1.\"WorkDefinitionId\" = t.\"Id\" AND WorkItem_1.\"ExecutionEndTime\" > '0001-01-02 00:00:00'::timestamp without time zone AND WorkItem_1.\"WorkStatus\" = 3) AS \"AvgTimeSec\"\r\n  FROM \"WorkDefinition\" t\r\n  LEFT JOIN \"WorkItem\" th ON th.\"WorkDefinitionId\" = t.\"Id\" AND th.\"ExecutionStartTime\" > now() - interval '1 hour' * 12\r\nWHERE t.\"IsDeleted\" = false\r\nGROUP BY t.\"Id\", t.\"Name\"\r\nORDER BY (count(th.\"Id\")) DESC, t.\"Id\"\r\nLIMIT 10;", false);

            // Exposes one row per identity user, with lockout fields. Every row carries the same
            // constant Id of 0.
            migrationBuilder.Sql("CREATE OR REPLACE VIEW \"MasterUserView\"\r\nAS\r\nSELECT u.\"Id\" as \"UserId\",\r\n    u.\"UserName\" as \"UserName\",\r\n    u.\"Email\" as \"Email\",\r\n    u.\"LockoutEnabled\" as \"LockoutEnabled\",\r\n    u.\"LockoutEnd\" as \"LockoutEnd\",\r\n    0 as \"Id\" -- This is a placeholder to satisfy the IEntity interface\r\nFROM \"AspNetUsers\" u;",
                false);
            // Gives one row per user, role and claim. A role with no claims still yields one row,
            // with null ClaimType and ClaimValue, because of the LEFT JOIN. Users with no role are
            // excluded by the inner joins. Id is numbered at query time by UserId then RoleId, so
            // it can change as the underlying rows change.
            migrationBuilder.Sql("CREATE OR REPLACE VIEW \"MasterUserRoleView\"\r\nAS\r\n    SELECT\r\n        ROW_NUMBER() OVER(\r\n            ORDER BY\r\n            USR.\"Id\",USR_ROLE.\"RoleId\"\r\n        ) AS \"Id\",\r\n        USR.\"Id\" AS \"UserId\",\r\n        USR_ROLE.\"RoleId\",\r\n        USR.\"UserName\" as \"UserName\",\r\n        USR.\"Email\" AS \"UserEmail\",\r\n        ROLE_CLAIM.\"ClaimType\" as \"ClaimType\",\r\n        ROLE_CLAIM.\"ClaimValue\" as \"ClaimValue\",\r\n        RLE.\"Name\" AS \"RoleName\"\r\n    FROM \"AspNetUsers\" USR\r\n        INNER JOIN \"AspNetUserRoles\" USR_ROLE ON USR_ROLE.\"UserId\" = USR.\"Id\"\r\n    INNER JOIN \"AspNetRoles\" RLE ON RLE.\"Id\" = USR_ROLE.\"RoleId\"\r\n    LEFT JOIN \"AspNetRoleClaims\" ROLE_CLAIM ON ROLE_CLAIM.\"RoleId\" = USR_ROLE.\"RoleId\";",
                false);

            // Renames DataQueueId to QueueId and passes the other item columns through unchanged.
            migrationBuilder.Sql(
                  "CREATE VIEW \"QueueItemsView\"\r\nAS SELECT\r\n        \"DataQueueId\" AS \"QueueId\",\r\n        \"Status\",\r\n        \"CreationTime\",\r\n        \"Data\",\r\n        \"Comment\",\r\n        \"DeadlineDate\",\r\n        \"ErrorType\",\r\n        \"ErrorComment\",\r\n        \"Reference\",\r\n        \"LastRetryTime\",\r\n        \"CurrentRetryNumber\",\r\n        \"ProcessStartTime\",\r\n        \"ProcessEndTime\",\r\n        \"SlaTotal\",\r\n        \"SlaTotalFailed\",\r\n        \"Id\"\r\n    FROM \"DataQueueItem\"",
                  false);
            // Exposes only the Id and Name of each queue.
            migrationBuilder.Sql("CREATE VIEW \"QueuesView\"\r\nAS\r\n    SELECT \"Id\", \"Name\"\r\n    FROM \"DataQueue\"",
                false);
            // Yields one (group, queue) pair per queue that has an access group. Queues without a
            // group produce no row.
            migrationBuilder.Sql(
                  "CREATE VIEW \"GroupQueueView\"\r\nAS\r\n    SELECT \"AccessGroupId\" AS \"ModelGroupsId\", \"Id\" AS \"QueuesId\"\r\n    FROM \"DataQueue\"\r\n    WHERE \"AccessGroupId\" IS NOT NULL",
                  false);
            // Exposes the Id, Name and Description of each access group.
            migrationBuilder.Sql("CREATE VIEW \"GroupsView\"\r\nAS\r\n    SELECT \"Id\", \"Name\", \"Description\"\r\n    FROM \"AccessGroup\"",
                    false);
            // Unlike TopTasksWidgetView, this view does not filter out deleted definitions.
            migrationBuilder.Sql("CREATE VIEW \"TasksView\"\r\nAS\r\n    SELECT \"Id\", \"Name\", \"Description\"\r\n    FROM \"WorkDefinition\"",
                    false);
            // Renames WorkItem columns to task-queue terms, for example WorkDefinitionId becomes
            // TaskId and WorkStatus becomes Status.
            migrationBuilder.Sql(
                  "CREATE VIEW \"TaskQueueItemsView\"\r\nAS\r\n    SELECT\r\n        \"Id\" AS \"Id\",\r\n        \"CreationTime\" AS \"EntryTime\",\r\n        \"ExecutionStartTime\" AS \"LastStartTime\",\r\n        \"WorkDefinitionId\" AS \"TaskId\",\r\n        \"WorkStatus\" AS \"Status\",\r\n        \"WorkQueueId\" AS \"TaskQueueId\"\r\n    FROM \"WorkItem\"",
                    false);
            // Exposes the Id and Name of each robot license.
            migrationBuilder.Sql("CREATE VIEW \"RobotLicensesView\"\r\nAS\r\n    SELECT \"Id\", \"Name\"\r\n    FROM \"RobotLicense\"",
                    false);
            // Links each license utilization to the WorkItems that reference it, adding each
            // item's definition as TaskID. The inner join drops utilizations that no WorkItem
            // references. A utilization referenced by several items appears once per item.
            migrationBuilder.Sql(
                  "CREATE VIEW \"LicenseUtilizationsView\"\r\nAS\r\n    SELECT\r\n       \"LU\".\"Id\" AS \"Id\",\r\n       \"RobotLicenseId\",\r\n       \"UtilizeStartTime\",\r\n       \"UtilizeEndTime\",\r\n       \"WI\".\"WorkDefinitionId\" AS \"TaskID\"\r\n    FROM \"LicenseUtilization\" AS \"LU\"\r\n    JOIN \"WorkItem\" AS \"WI\" ON \"LU\".\"Id\" = \"WI\".\"LicenseUtilizationId\"",
                  false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // These views do not depend on one another, so the order of the drops does not matter.
            migrationBuilder.Sql("DROP VIEW \"LicenseUtilizationsView\"", false);
            migrationBuilder.Sql("DROP VIEW \"RobotLicensesView\"", false);
            migrationBuilder.Sql("DROP VIEW \"TaskQueueItemsView\"", false);
            migrationBuilder.Sql("DROP VIEW \"TasksView\"", false);
            migrationBuilder.Sql("DROP VIEW \"GroupsView\"", false);
            migrationBuilder.Sql("DROP VIEW \"GroupQueueView\"", false);
            migrationBuilder.Sql("DROP VIEW \"QueuesView\"", false);
            migrationBuilder.Sql("DROP VIEW \"QueueItemsView\"", false);
            migrationBuilder.Sql("DROP VIEW \"MasterUserView\"", false);
            migrationBuilder.Sql("DROP VIEW \"MasterUserRoleView\"", false);
            // This view must be dropped before the function below, because PostgreSQL refuses to
            // drop a function that a view still uses.
            migrationBuilder.Sql("DROP VIEW \"TopTasksWidgetView\"", false);
            // The argument list (bigint) identifies the overload to drop. The unquoted name folds
            // to lower case, just as it did when the function was created.
            migrationBuilder.Sql("DROP FUNCTION fngetsparkline12hbyWorkDefinitionId(bigint)", false);
        }
    }
}
