/*
 * Changes NugetPackage uniqueness on PostgreSQL from the exact Name plus Version to a lower-cased
 * NormalizedName plus Version. Up fills the new column from existing names before building the new
 * index, and Down undoes the steps in reverse order.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using GalmeRo.Infrastructure.Data;
using GalmeRo.Infrastructure.Attributes;

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations;

/// <inheritdoc />
[DbContext(typeof(MasterDbContextPostgreSql))]
[Migration("20260609114450_Add_NormalizedName_To_NugetPackage")]
[MasterVersion("3.2.2")]
public partial class Add_NormalizedName_To_NugetPackage : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropIndex(
            name: "IX_NugetPackage_Name_Version",
            table: "NugetPackage");

        // The empty default lets a non-null column be added to rows that already exist; the update
        // below replaces it.
        migrationBuilder.AddColumn<string>(
            name: "NormalizedName",
            table: "NugetPackage",
            type: "character varying(128)",
            maxLength: 128,
            nullable: false,
            defaultValue: "");

        // Must run before the unique index is created; for example, "Newtonsoft.Json" becomes
        // "newtonsoft.json".
        migrationBuilder.Sql(@"    UPDATE ""NugetPackage""
    SET ""NormalizedName"" = lower(""Name"");");

        // Rows whose names differ only in case and share a Version now collide, so creating this
        // index fails if any such pair exists.
        migrationBuilder.CreateIndex(
            name: "IX_NugetPackage_NormalizedName_Version",
            table: "NugetPackage",
            columns: new[] { "NormalizedName", "Version" },
            unique: true);
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropIndex(
            name: "IX_NugetPackage_NormalizedName_Version",
            table: "NugetPackage");

        migrationBuilder.DropColumn(
            name: "NormalizedName",
            table: "NugetPackage");

        migrationBuilder.CreateIndex(
            name: "IX_NugetPackage_Name_Version",
            table: "NugetPackage",
            columns: new[] { "Name", "Version" },
            unique: true);
    }
}
