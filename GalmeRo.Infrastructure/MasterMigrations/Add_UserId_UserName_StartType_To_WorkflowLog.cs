using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.MasterMigrations
{
    // No SQL Server piece gives this migration's id: it is the PostgreSQL migration's id, which
    // sorts to the same place in this chain.
    /// <inheritdoc />
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20251114173929_Add_UserId_UserName_StartType_To_WorkflowLog")]
    public partial class Add_UserId_UserName_StartType_To_WorkflowLog : Migration
    {
        /// <summary>
        /// Adds who started a workflow run and how. Rows already in the log get NULL user columns
        /// and StartType 0.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "UserId",
                table: "WorkflowLog",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "UserName",
                table: "WorkflowLog",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "StartType",
                table: "WorkflowLog",
                type: "int",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "UserId",
                table: "WorkflowLog");

            migrationBuilder.DropColumn(
                name: "UserName",
                table: "WorkflowLog");

            migrationBuilder.DropColumn(
                name: "StartType",
                table: "WorkflowLog");
        }
    }
}
