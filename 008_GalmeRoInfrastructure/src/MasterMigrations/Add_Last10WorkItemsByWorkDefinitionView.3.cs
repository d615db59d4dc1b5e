using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;
namespace GalmeRo.Infrastructure.MasterMigrations;

#region snippet_MsSQL

[DbContext(typeof(MasterDbContextMsSql))]
[Migration("20260415140713_Add_Last10WorkItemsByWorkDefinitionView")]
[MasterVersion("3.2.1")]
public partial class Add_Last10WorkItemsByWorkDefinitionView : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Ranks rows per work definition by end time, newest first, and keeps ranks 1 to 10, so a
        // definition with fewer matching rows lists them all. Only statuses 3, 4 and 8 are ranked.
        // Equal end times get an arbitrary order, so the tenth row may vary.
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

    /// <summary>
    /// Drops the view created by Up.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.Sql(@"DROP VIEW [Last10WorkItemsByWorkDefinitionView]");
    }
}

#endregion
