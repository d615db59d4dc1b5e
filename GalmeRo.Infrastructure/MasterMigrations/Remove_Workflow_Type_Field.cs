/*
 * Schema migration for the master database: Up drops ActivityType from WorkflowLog, renames
 * ActivityType in WorkflowAwaitingState to UniqueActivityName and adds a required UniqueName text
 * column to WorkflowLog, while Down undoes these steps in reverse order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.MasterMigrations
{
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20251001125225_Remove_Workflow_Type_Field")]
    public partial class Remove_Workflow_Type_Field : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards its stored values, so Down cannot bring them back.
            migrationBuilder.DropColumn(
                name: "ActivityType",
                table: "WorkflowLog");

            // A rename keeps each row's existing data, unlike the drop above.
            migrationBuilder.RenameColumn(
                name: "ActivityType",
                table: "WorkflowAwaitingState",
                newName: "UniqueActivityName");

            // The default value fills rows that already exist, so the non-null constraint can be
            // applied to them.
            migrationBuilder.AddColumn<string>(
                name: "UniqueName",
                table: "WorkflowLog",
                type: "nvarchar(max)",
                nullable: false,
                defaultValue: "");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "UniqueName",
                table: "WorkflowLog");

            migrationBuilder.RenameColumn(
                name: "UniqueActivityName",
                table: "WorkflowAwaitingState",
                newName: "ActivityType");

            // Restored rows all get 0 rather than their former values.
            migrationBuilder.AddColumn<int>(
                name: "ActivityType",
                table: "WorkflowLog",
                type: "int",
                nullable: false,
                defaultValue: 0);
        }
    }
}
