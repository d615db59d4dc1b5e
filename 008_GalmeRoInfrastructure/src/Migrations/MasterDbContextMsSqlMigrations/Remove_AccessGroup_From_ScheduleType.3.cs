#nullable disable

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextMsSqlMigrations
{
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;
    using GalmeRo.Infrastructure.Attributes;
    using GalmeRo.Infrastructure.Data;

    /// <inheritdoc />
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20251006141544_Remove_AccessGroup_From_ScheduleType")]
    public class Remove_AccessGroup_From_ScheduleType : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Copy the values before the column is dropped, or they are lost. Schedulers with no
            // matching definition keep their current AccessGroupId.
            migrationBuilder.Sql(
                "UPDATE Scheduler\nSET Scheduler.AccessGroupId = ScheduleDefinition.AccessGroupId\nFROM Scheduler\nINNER JOIN ScheduleDefinition ON Scheduler.ScheduleDefinitionId = ScheduleDefinition.Id;",
                suppressTransaction: false);

            // SQL Server will not drop a column that a foreign key or index still refers to, so
            // both go first.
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
            // Nullable, so existing rows can get the column before any values are copied back.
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

            // Definitions with no scheduler stay null. When several schedulers share a definition,
            // SQL Server takes the value from one of them, with no set rule for which.
            migrationBuilder.Sql(
                "UPDATE ScheduleDefinition\nSET ScheduleDefinition.AccessGroupId = Scheduler.AccessGroupId\nFROM ScheduleDefinition\nINNER JOIN Scheduler ON Scheduler.ScheduleDefinitionId = ScheduleDefinition.Id;",
                suppressTransaction: false);
        }
    }
}
