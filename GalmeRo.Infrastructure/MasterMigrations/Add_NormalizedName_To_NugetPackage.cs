/*
 * Replaces the unique index on NugetPackage (Name, Version) with one on a new lowercase
 * NormalizedName column plus Version, so names differing only in letter case count as the same
 * package. Down drops the new index and column, then restores the original index.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using System;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;
#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations
{
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20260609115345_Add_NormalizedName_To_NugetPackage")]

    [MasterVersion("3.2.2")]
    public partial class Add_NormalizedName_To_NugetPackage : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_NugetPackage_Name_Version",
                table: "NugetPackage");

            // Existing rows first get the empty default to satisfy NOT NULL, and the next
            // statement overwrites it.
            migrationBuilder.AddColumn<string>(
                name: "NormalizedName",
                table: "NugetPackage",
                type: "nvarchar(128)",
                maxLength: 128,
                nullable: false,
                defaultValue: "");

            // Backfill, for example "Newtonsoft.Json" becomes "newtonsoft.json".
            migrationBuilder.Sql("UPDATE NugetPackage\nSET NormalizedName = LOWER(Name)");

            // This runs after the backfill, because rows still holding "" would collide on the
            // same Version. Two rows whose Name differs only by case, with equal Version, make
            // this index creation fail.
            migrationBuilder.CreateIndex(
                name: "IX_NugetPackage_NormalizedName_Version",
                table: "NugetPackage",
                columns: new[] { "NormalizedName", "Version" },
                unique: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_NugetPackage_NormalizedName_Version",
                table: "NugetPackage");

            // The lowercase values are discarded, since Name still holds the original text.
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
}
