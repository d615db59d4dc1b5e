/*
 * Schema migration for the PostgreSQL master database context that removes both soft-delete
 * columns from the NugetPackage table and adds them back on rollback.
 */
#nullable disable
using System;
using GalmeRo.Infrastructure.Attributes;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Data;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextPostgreSqlMigrations
{
    /// <inheritdoc />
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20260319155050_Remove_ISoftDelete_From_Nuget")]
    public partial class Remove_ISoftDelete_From_Nuget : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping the columns discards any stored deletion timestamps and flags, and rows
            // that were flagged as deleted remain as ordinary rows.
            migrationBuilder.DropColumn(
                name: "DeletedAt",
                table: "NugetPackage");

            migrationBuilder.DropColumn(
                name: "IsDeleted",
                table: "NugetPackage");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rollback cannot restore the dropped values, so this nullable column comes back null
            // for every existing row.
            migrationBuilder.AddColumn<DateTime>(
                name: "DeletedAt",
                table: "NugetPackage",
                type: "timestamp with time zone",
                nullable: true);

            // The default of false fills existing rows, marking all of them as not deleted.
            migrationBuilder.AddColumn<bool>(
                name: "IsDeleted",
                table: "NugetPackage",
                type: "boolean",
                nullable: false,
                defaultValue: false);
        }
    }
}
