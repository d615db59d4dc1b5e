/*
 * Entity Framework Core migration for the SQL Server master context that drops the soft-delete
 * columns from the NugetPackage table. Down adds them back on rollback, but the values that were
 * stored in them are not brought back.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;
using GalmeRo.Infrastructure.Migrations;

#nullable disable

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextMsSqlMigrations
{
    /// <inheritdoc />
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20260319155441_Remove_ISoftDelete_From_Nuget")]
    public partial class Remove_ISoftDelete_From_Nuget : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping DeletedAt discards any stored deletion timestamps.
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
            // DeletedAt comes back nullable, so every existing row gets null.
            migrationBuilder.AddColumn<DateTime>(
                name: "DeletedAt",
                table: "NugetPackage",
                type: "datetime2",
                nullable: true);

            // IsDeleted is non-nullable, so existing rows need the false default, and every
            // restored package reads as not deleted.
            migrationBuilder.AddColumn<bool>(
                name: "IsDeleted",
                table: "NugetPackage",
                type: "bit",
                nullable: false,
                defaultValue: false);
        }
    }
}
