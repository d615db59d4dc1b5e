using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextPostgreSqlMigrations
{
    /// <inheritdoc />
	[MasterVersion("3.2")]
	[DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20250818104924_Add_IAuditableEntity_To_UserGroup_AgentGroup")]
    public partial class Add_IAuditableEntity_To_UserGroup_AgentGroup : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows get 0001-01-01 as CreatedOn, as no creation time is known.
            migrationBuilder.AddColumn<string>(
                name: "CreatedBy",
                table: "UserGroup",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedOn",
                table: "UserGroup",
                type: "timestamp with time zone",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            migrationBuilder.AddColumn<string>(
                name: "ModifiedBy",
                table: "UserGroup",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "ModifiedOn",
                table: "UserGroup",
                type: "timestamp with time zone",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CreatedBy",
                table: "AgentGroup",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedOn",
                table: "AgentGroup",
                type: "timestamp with time zone",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            migrationBuilder.AddColumn<string>(
                name: "ModifiedBy",
                table: "AgentGroup",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "ModifiedOn",
                table: "AgentGroup",
                type: "timestamp with time zone",
                nullable: true);
        }

        /// <inheritdoc />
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
