/*
 * Adds a nullable Version column, at most 50 characters, to the WorkflowSchema table of the SQL
 * Server master database, and Down drops it again.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.MasterMigrations
{
    /// <inheritdoc />
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20250716051457_Add_WorkflowSchema_Version_Field")]
    public partial class Add_WorkflowSchema_Version_Field : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so existing rows get no value and need no default.
            migrationBuilder.AddColumn<string>(
                name: "Version",
                table: "WorkflowSchema",
                type: "nvarchar(50)",
                maxLength: 50,
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any stored version values; running Up again does not
            // restore them.
            migrationBuilder.DropColumn(
                name: "Version",
                table: "WorkflowSchema");
        }
    }
}
