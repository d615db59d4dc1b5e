using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace GalmeRo.Infrastructure.MasterMigrations
{
    [GalmeRo.Infrastructure.Attributes.MasterVersion("3.2")]
    [DbContext(typeof(GalmeRo.Infrastructure.Data.MasterDbContextMsSql))]
    [Migration("20250725104714_AddIAuditableToWorkItems")]
    public partial class AddIAuditableToWorkItems : Migration
    {
        /// <summary>
        /// Adds the IAuditableEntity columns to WorkItem. Existing rows get the year-1 minimum as
        /// CreatedOn, because the column is non-nullable and has no real creation time to fill it.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "CreatedBy",
                table: "WorkItem",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedOn",
                table: "WorkItem",
                type: "datetime2",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            migrationBuilder.AddColumn<string>(
                name: "ModifiedBy",
                table: "WorkItem",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "ModifiedOn",
                table: "WorkItem",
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
