using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextMsSqlMigrations
{
    // No SQL Server piece gives this migration's id: it is the PostgreSQL migration's id, which
    // sorts to the same place in this chain.
    /// <inheritdoc />
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20250815131654_Add_IAuditableEntity_To_Scheduler_DataQueue_IdpProcess_Idp_template")]
    public partial class Add_IAuditableEntity_To_Scheduler_DataQueue_IdpProcess_Idp_template : Migration
    {
        /// <summary>
        /// Adds the IAuditableEntity columns to Scheduler, DataQueue, IdpProcess and IdpTemplate.
        /// Existing rows get the year-1 minimum as CreatedOn, because the column is non-nullable.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "CreatedBy",
                table: "Scheduler",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedOn",
                table: "Scheduler",
                type: "datetime2",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            migrationBuilder.AddColumn<string>(
                name: "ModifiedBy",
                table: "Scheduler",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "ModifiedOn",
                table: "Scheduler",
                type: "datetime2",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CreatedBy",
                table: "DataQueue",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedOn",
                table: "DataQueue",
                type: "datetime2",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            migrationBuilder.AddColumn<string>(
                name: "ModifiedBy",
                table: "DataQueue",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "ModifiedOn",
                table: "DataQueue",
                type: "datetime2",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CreatedBy",
                table: "IdpProcess",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedOn",
                table: "IdpProcess",
                type: "datetime2",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            migrationBuilder.AddColumn<string>(
                name: "ModifiedBy",
                table: "IdpProcess",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "ModifiedOn",
                table: "IdpProcess",
                type: "datetime2",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CreatedBy",
                table: "IdpTemplate",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedOn",
                table: "IdpTemplate",
                type: "datetime2",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            migrationBuilder.AddColumn<string>(
                name: "ModifiedBy",
                table: "IdpTemplate",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "ModifiedOn",
                table: "IdpTemplate",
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
