/*
 * EF Core migration for the PostgreSQL master context that moves AccessGroupId from
 * ScheduleDefinition onto the Scheduler rows referencing each definition. Up copies the value
 * across first and only then drops the foreign key, index and column. Down rebuilds the nullable
 * column, its index and foreign key, then copies values back from Scheduler.
 */
#nullable disable

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextPostgreSqlMigrations
{
    using Microsoft.EntityFrameworkCore.Metadata;
    using Microsoft.EntityFrameworkCore.Migrations;
    using Microsoft.EntityFrameworkCore.SqlServer.Metadata;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using GalmeRo.Infrastructure.Data;
    using GalmeRo.Infrastructure.Attributes;

    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20251006151206_Remove_AccessGroup_From_ScheduleType")]
    [MasterVersion("3.2")]
    public class Remove_AccessGroup_From_ScheduleType : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Runs before the column is dropped, or the values would be lost; Scheduler must
            // already have an AccessGroupId column, and Scheduler rows with no matching definition
            // keep their current value.
            migrationBuilder.Sql(
                @"UPDATE ""Scheduler"" AS ""S""
SET ""AccessGroupId"" = ""ScheduleDefinition"".""AccessGroupId""
FROM ""ScheduleDefinition""
WHERE ""S"".""ScheduleDefinitionId"" = ""ScheduleDefinition"".""Id""");

            // The foreign key and index depend on the column, so they are removed before it.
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
            // Nullable so existing rows can get the column before the backfill below fills it.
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
                principalColumn: "Id",
                onDelete: ReferentialAction.NoAction);

            // Runs after the foreign key is restored, so every copied id must exist in
            // AccessGroup.Id.
            migrationBuilder.Sql(
                @"UPDATE ""ScheduleDefinition"" AS ""SD""
SET ""AccessGroupId"" = ""Scheduler"".""AccessGroupId""
FROM ""Scheduler""
WHERE ""SD"".""Id"" = ""Scheduler"".""ScheduleDefinitionId""");
        }
    }
}
