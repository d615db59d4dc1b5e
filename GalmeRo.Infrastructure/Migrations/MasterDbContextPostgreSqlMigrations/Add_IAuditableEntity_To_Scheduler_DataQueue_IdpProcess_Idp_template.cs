using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextPostgreSqlMigrations
{
    /// <inheritdoc />
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [MasterVersion("3.2")]
    [Migration("20250815131654_Add_IAuditableEntity_To_Scheduler_DataQueue_IdpProcess_Idp_template")]
    public partial class Add_IAuditableEntity_To_Scheduler_DataQueue_IdpProcess_Idp_template : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows get 0001-01-01 as CreatedOn, as no creation time is known.
            migrationBuilder.AddColumn<string>(
                name: "CreatedBy",
                table: "Scheduler",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedOn",
                table: "Scheduler",
                type: "timestamp with time zone",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            migrationBuilder.AddColumn<string>(
                name: "ModifiedBy",
                table: "Scheduler",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "ModifiedOn",
                table: "Scheduler",
                type: "timestamp with time zone",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CreatedBy",
                table: "DataQueue",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedOn",
                table: "DataQueue",
                type: "timestamp with time zone",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            migrationBuilder.AddColumn<string>(
                name: "ModifiedBy",
                table: "DataQueue",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "ModifiedOn",
                table: "DataQueue",
                type: "timestamp with time zone",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CreatedBy",
                table: "IdpProcess",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedOn",
                table: "IdpProcess",
                type: "timestamp with time zone",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            migrationBuilder.AddColumn<string>(
                name: "ModifiedBy",
                table: "IdpProcess",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "ModifiedOn",
                table: "IdpProcess",
                type: "timestamp with time zone",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CreatedBy",
                table: "IdpTemplate",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedOn",
                table: "IdpTemplate",
                type: "timestamp with time zone",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            migrationBuilder.AddColumn<string>(
                name: "ModifiedBy",
                table: "IdpTemplate",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "ModifiedOn",
                table: "IdpTemplate",
                type: "timestamp with time zone",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "CreatedBy",
                table: "Scheduler");

            migrationBuilder.DropColumn(
                name: "CreatedOn",
                table: "Scheduler");

            migrationBuilder.DropColumn(
                name: "ModifiedBy",
                table: "Scheduler");

            migrationBuilder.DropColumn(
                name: "ModifiedOn",
                table: "Scheduler");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                table: "DataQueue");

            migrationBuilder.DropColumn(
                name: "CreatedOn",
                table: "DataQueue");

            migrationBuilder.DropColumn(
                name: "ModifiedBy",
                table: "DataQueue");

            migrationBuilder.DropColumn(
                name: "ModifiedOn",
                table: "DataQueue");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                table: "IdpProcess");

            migrationBuilder.DropColumn(
                name: "CreatedOn",
                table: "IdpProcess");

            migrationBuilder.DropColumn(
                name: "ModifiedBy",
                table: "IdpProcess");

            migrationBuilder.DropColumn(
                name: "ModifiedOn",
                table: "IdpProcess");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                table: "IdpTemplate");

            migrationBuilder.DropColumn(
                name: "CreatedOn",
                table: "IdpTemplate");

            migrationBuilder.DropColumn(
                name: "ModifiedBy",
                table: "IdpTemplate");

            migrationBuilder.DropColumn(
                name: "ModifiedOn",
                table: "IdpTemplate");
        }
    }
}
