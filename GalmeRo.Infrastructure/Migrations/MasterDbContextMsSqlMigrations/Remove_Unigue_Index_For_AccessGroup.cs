/*
 * Replaces the unique index on AccessGroup.Name with a non-unique index of the same name for the
 * MS SQL master context, and restores uniqueness on rollback.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextMsSqlMigrations;

[MasterVersion("3.2.2")]
[DbContext(typeof(MasterDbContextMsSql))]
[Migration("20260803145034_Remove_Unigue_Index_For_AccessGroup")]
public partial class Remove_Unigue_Index_For_AccessGroup : Migration
{
	protected override void Up(MigrationBuilder migrationBuilder)
	{
		// The new index reuses this name, so the old one must be dropped first.
		migrationBuilder.DropIndex(
			"IX_AccessGroup_Name",
			"AccessGroup");
		
		migrationBuilder.CreateIndex(
			"IX_AccessGroup_Name",
			"AccessGroup",
			"Name",
			unique: false);
	}

	protected override void Down(MigrationBuilder migrationBuilder)
	{
		migrationBuilder.DropIndex(
			"IX_AccessGroup_Name",
			"AccessGroup");
		
		// Fails if duplicate names were stored after Up ran.
		migrationBuilder.CreateIndex(
			"IX_AccessGroup_Name",
			"AccessGroup",
			"Name",
			unique: true);
	}
}
