using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextMsSqlMigrations
{
    // No SQL Server piece gives this migration's id: it is the PostgreSQL migration's id, which
    // sorts to the same place in this chain.
    /// <inheritdoc />
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20250818104924_Add_IAuditableEntity_To_UserGroup_AgentGroup")]
    public partial class Add_IAuditableEntity_To_UserGroup_AgentGroup : Migration
    {
        /// <summary>
        /// Adds the IAuditableEntity columns to UserGroup and AgentGroup. Existing rows get the
        /// year-1 minimum as CreatedOn, because the column is non-nullable.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "CreatedBy",
                table: "UserGroup",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedOn",
                table: "UserGroup",
                type: "datetime2",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            migrationBuilder.AddColumn<string>(
                name: "ModifiedBy",
                table: "UserGroup",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "ModifiedOn",
                table: "UserGroup",
                type: "datetime2",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CreatedBy",
                table: "AgentGroup",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedOn",
                table: "AgentGroup",
                type: "datetime2",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            migrationBuilder.AddColumn<string>(
                name: "ModifiedBy",
                table: "AgentGroup",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "ModifiedOn",
                table: "AgentGroup",
                type: "datetime2",
                nullable: true);
        }

        /// <summary>
        /// Dropping the columns discards the recorded authors and times.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "CreatedBy",
                table: "UserGroup");

            migrationBuilder.DropColumn(
                name: "CreatedOn",
                table: "UserGroup");

            migrationBuilder.DropColumn(
                name: "ModifiedBy",
                table: "UserGroup");

            migrationBuilder.DropColumn(
                name: "ModifiedOn",
                table: "UserGroup");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                table: "AgentGroup");

            migrationBuilder.DropColumn(
                name: "CreatedOn",
                table: "AgentGroup");

            migrationBuilder.DropColumn(
                name: "ModifiedBy",
                table: "AgentGroup");

            migrationBuilder.DropColumn(
                name: "ModifiedOn",
                table: "AgentGroup");
        }
    }
}
