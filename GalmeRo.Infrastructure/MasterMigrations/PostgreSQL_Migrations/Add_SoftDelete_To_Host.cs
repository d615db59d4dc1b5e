/*
 * Adds soft-delete columns to the Host table on PostgreSQL: a nullable deletion timestamp and a
 * non-null flag. Down drops both, and any recorded deletions with them.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    /// <inheritdoc />
    public partial class Add_SoftDelete_To_Host : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<DateTime>(
                name: "DeletedAt",
                table: "Host",
                type: "timestamp with time zone",
                nullable: true);

            // The false default fills the flag on every existing row, since a non-null column
            // can't be added empty; those hosts stay listed by queries that filter on !IsDeleted.
            migrationBuilder.AddColumn<bool>(
                name: "IsDeleted",
                table: "Host",
                type: "boolean",
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "DeletedAt",
                table: "Host");

            migrationBuilder.DropColumn(
                name: "IsDeleted",
                table: "Host");
        }
    }
}
