/*
 * Relaxes the index on AccessGroup.Name from unique to non-unique in the PostgreSQL master
 * database, which permits duplicate group names; Down restores uniqueness.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextPostgreSqlMigrations
{
    /// <inheritdoc />
    [MasterVersion("3.2.2")]
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20260803150518_Remove_Unigue_Index_For_AccessGroup")]
    public partial class Remove_Unigue_Index_For_AccessGroup : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The old index is dropped first because the new one reuses its name, which PostgreSQL
            // would otherwise reject as a duplicate.
            migrationBuilder.DropIndex(
                name: "IX_AccessGroup_Name",
                table: "AccessGroup");

            // Same column, but without unique, so lookups by Name stay indexed.
            migrationBuilder.CreateIndex(
                name: "IX_AccessGroup_Name",
                table: "AccessGroup",
                column: "Name");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_AccessGroup_Name",
                table: "AccessGroup");

            // This fails if duplicate names were inserted while the non-unique index was in place.
            migrationBuilder.CreateIndex(
                name: "IX_AccessGroup_Name",
                table: "AccessGroup",
                column: "Name",
                unique: true);
        }
    }
}
