/*
 * Schema migration for the PostgreSQL master database that replaces the integer activity type in
 * WorkflowLog with a required text UniqueName and renames WorkflowAwaitingState.ActivityType to
 * UniqueActivityName. Down undoes the steps in reverse order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    /// <inheritdoc />
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20251001125354_Remove_Workflow_Type_Field")]
    public partial class Remove_Workflow_Type_Field : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards its stored values, so Down can only recreate it empty.
            migrationBuilder.DropColumn(
                name: "ActivityType",
                table: "WorkflowLog");

            // A rename keeps the existing rows' values and column type, unlike drop-and-add.
            migrationBuilder.RenameColumn(
                name: "ActivityType",
                table: "WorkflowAwaitingState",
                newName: "UniqueActivityName");

            // The column is non-nullable, so the empty-string default is what fills rows that
            // already exist.
            migrationBuilder.AddColumn<string>(
                name: "UniqueName",
                table: "WorkflowLog",
                type: "text",
                nullable: false,
                defaultValue: "");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Any UniqueName values written after Up are lost here.
            migrationBuilder.DropColumn(
                name: "UniqueName",
                table: "WorkflowLog");

            migrationBuilder.RenameColumn(
                name: "UniqueActivityName",
                table: "WorkflowAwaitingState",
                newName: "ActivityType");

            // Existing rows get 0 here, because their original values were discarded by Up.
            migrationBuilder.AddColumn<int>(
                name: "ActivityType",
                table: "WorkflowLog",
                type: "integer",
                nullable: false,
                defaultValue: 0);
        }
    }
}
