/*
 * Schema migration for the PostgreSQL master database context that adds an optional integer
 * SuccessPeriod column to TableSettings on upgrade and drops it on downgrade.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations;

/// <inheritdoc />
// ReSharper disable once InconsistentNaming
[MasterVersion("3.2.1")]
[DbContext(typeof(MasterDbContextPostgreSql))]
[Migration("20260415191904_Add_SuccessPeriod_To_TableSettings")]
public partial class Add_SuccessPeriod_To_TableSettings : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Nullable, so existing TableSettings rows need no default and read back as null until a
        // value is written.
        migrationBuilder.AddColumn<int>(
            name: "SuccessPeriod",
            table: "TableSettings",
            type: "integer",
            nullable: true);
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Reverses Up, discarding any SuccessPeriod values stored since the upgrade.
        migrationBuilder.DropColumn(
            name: "SuccessPeriod",
            table: "TableSettings");
    }
}
