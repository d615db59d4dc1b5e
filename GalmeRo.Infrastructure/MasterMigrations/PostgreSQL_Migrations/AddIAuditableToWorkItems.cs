using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20250725103042_AddIAuditableToWorkItems")]
    public partial class AddIAuditableToWorkItems : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing work items get 0001-01-01 as CreatedOn, as no creation time is known.
            migrationBuilder.AddColumn<string>(
                name: "CreatedBy",
                table: "WorkItem",
                type: "text",
                nullable: true);

            // The column is non-null with a fixed default, so it can be added while WorkItem
            // already has rows.
            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedOn",
                table: "WorkItem",
                type: "timestamp with time zone",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            migrationBuilder.AddColumn<string>(
                name: "ModifiedBy",
                table: "WorkItem",
                type: "text",
                nullable: true);

            // This is nullable, so existing rows get NULL rather than a placeholder date.
            migrationBuilder.AddColumn<DateTime>(
                name: "ModifiedOn",
                table: "WorkItem",
                type: "timestamp with time zone",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping these columns discards every audit value stored since Up ran. The four
            // drops are independent of each other.
            migrationBuilder.DropColumn(
                name: "CreatedBy",
                table: "WorkItem");

            migrationBuilder.DropColumn(
                name: "CreatedOn",
                table: "WorkItem");

            migrationBuilder.DropColumn(
                name: "ModifiedBy",
                table: "WorkItem");

            migrationBuilder.DropColumn(
                name: "ModifiedOn",
                table: "WorkItem");
        }
    }
}
