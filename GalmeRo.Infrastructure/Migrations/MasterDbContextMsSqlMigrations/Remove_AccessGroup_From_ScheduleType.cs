/*
 * Moves the access-group link from schedule definitions to schedulers. Up copies each definition's
 * AccessGroupId onto its joined schedulers, then drops the definition's foreign key, index and
 * column. Down reverses these steps.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextMsSqlMigrations;

/// <inheritdoc />
[MasterVersion("3.2")]
[DbContext(typeof(MasterDbContextMsSql))]
[Migration("20251006141544_Remove_AccessGroup_From_ScheduleType")]
public partial class Remove_AccessGroup_From_ScheduleType : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The copy must run before the column is dropped, or the values are lost; schedulers with
        // no matching definition keep their current AccessGroupId.
        migrationBuilder.Sql(@"UPDATE Scheduler
SET Scheduler.AccessGroupId = ScheduleDefinition.AccessGroupId
FROM Scheduler
INNER JOIN ScheduleDefinition ON Scheduler.ScheduleDefinitionId = ScheduleDefinition.Id;", suppressTransaction: false);

        // The foreign key and index go first because SQL Server will not drop a column they still
        // reference.
        migrationBuilder.DropForeignKey(
            name: "FK_ScheduleDefinition_AccessGroup_AccessGroupId",
            table: "ScheduleDefinition");

        migrationBuilder.DropIndex(
            name: "IX_ScheduleDefinition_AccessGroupId",
            table: "ScheduleDefinition");

        migrationBuilder.DropColumn(
            name: "AccessGroupId",
            table: "ScheduleDefinition");
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Nullable lets the column be added to existing rows; definitions with no scheduler stay
        // null after the copy below.
        migrationBuilder.AddColumn<long>(
            name: "AccessGroupId",
            table: "ScheduleDefinition",
            type: "bigint",
            nullable: true);

        migrationBuilder.CreateIndex(
            name: "IX_ScheduleDefinition_AccessGroupId",
            table: "ScheduleDefinition",
            column: "AccessGroupId");

        migrationBuilder.AddForeignKey(
            name: "FK_ScheduleDefinition_AccessGroup_AccessGroupId",
            table: "ScheduleDefinition",
            column: "AccessGroupId",
            principalTable: "AccessGroup",
            principalColumn: "Id");

        // When several schedulers share a definition, SQL Server picks one of their values without
        // a defined order.
        migrationBuilder.Sql(@"UPDATE ScheduleDefinition
SET ScheduleDefinition.AccessGroupId = Scheduler.AccessGroupId
FROM ScheduleDefinition
INNER JOIN Scheduler ON Scheduler.ScheduleDefinitionId = ScheduleDefinition.Id;", suppressTransaction: false);

    }
}
