using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Data;
using GalmeRo.Infrastructure.Attributes;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations
{
    /// <inheritdoc />
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20260415140713_Add_Last10WorkItemsByWorkDefinitionView")]
    [MasterVersion("3.2.1")]
    public partial class Add_Last10WorkItemsByWorkDefinitionView : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Numbers rows per WorkDefinitionId, newest ExecutionEndTime first, and keeps rows 1
            // to 10, so a definition with fewer finished items lists them all. Equal end times
            // rank in no fixed order; NULL end times rank last. Only statuses 3, 4 and 8 are ranked.
            migrationBuilder.Sql(@"    CREATE VIEW [Last10WorkItemsByWorkDefinitionView]
    AS
    SELECT
        Id,
        WorkDefinitionId,
        WorkStatus,
        ExecutionEndTime
    FROM (
        SELECT
            Id,
            WorkDefinitionId,
            WorkStatus,
            ExecutionEndTime,
            ROW_NUMBER() OVER (
                PARTITION BY WorkDefinitionId
                ORDER BY ExecutionEndTime DESC
            ) as RowNum
        FROM WorkItem
        WHERE WorkStatus IN (3,4,8)
    ) AS Ranked
    WHERE RowNum <= 10");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Removes only the view; WorkItem rows stay untouched.
            migrationBuilder.Sql(@"DROP VIEW [Last10WorkItemsByWorkDefinitionView]");
        }
    }
}
