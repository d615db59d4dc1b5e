/*
 * Adds a PostgreSQL view listing up to ten WorkItem rows per WorkDefinitionId, taken only from
 * rows whose WorkStatus is 3, 4 or 8 and ranked newest ExecutionEndTime first. Down drops the view
 * again.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Data;
using GalmeRo.Infrastructure.Attributes;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [MigrationAttribute("20260415140915_Add_Last10WorkItemsByWorkDefinitionView")]
    [MasterVersion("3.2.1")]
    public partial class Add_Last10WorkItemsByWorkDefinitionView : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // ROW_NUMBER restarts at 1 for each WorkDefinitionId, so the outer RowNum <= 10 filter
            // caps each definition separately; a definition with 4 matching rows keeps all 4. With
            // PostgreSQL's DESC default, null ExecutionEndTime values rank first, and rows with
            // equal times get no fixed order.
            migrationBuilder.Sql(@"    CREATE VIEW ""Last10WorkItemsByWorkDefinitionView""
    AS
    SELECT
        ""Id"",
        ""WorkDefinitionId"",
        ""WorkStatus"",
        ""ExecutionEndTime""
    FROM (
        SELECT
            ""Id"",
            ""WorkDefinitionId"",
            ""WorkStatus"",
            ""ExecutionEndTime"",
            ROW_NUMBER() OVER (
                PARTITION BY ""WorkDefinitionId""
                ORDER BY ""ExecutionEndTime"" DESC
            ) as ""RowNum""
        FROM ""WorkItem""
        WHERE ""WorkStatus"" IN (3,4,8)
    ) AS ""Ranked""
    WHERE ""RowNum"" <= 10");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Only the view is removed; the WorkItem rows it read stay in place.
            migrationBuilder.Sql(@"DROP VIEW ""Last10WorkItemsByWorkDefinitionView"";");
        }
    }
}
