/*
 * Adds a nullable ExtendedSettings text column to the TableSettings table of the master database
 * on SQL Server, and removes it again on rollback; EF Core orders migrations by the timestamped id
 * in the Migration attribute.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations;


using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

[Migration("20260525105745_Add_ExtendedSettings_To_TableSettings")]
[DbContext(typeof(MasterDbContextMsSql))]
[MasterVersion("3.2.1")]
public partial class Add_ExtendedSettings_To_TableSettings : Migration
{
    /// <summary>
    /// EF Core creates migrations by reflection through this public parameterless constructor.
    /// </summary>
    public Add_ExtendedSettings_To_TableSettings()
    {
    }

    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Nullable, so existing rows simply get NULL and no default value is needed.
        migrationBuilder.AddColumn<string>(
            name: "ExtendedSettings",
            table: "TableSettings",
            type: "nvarchar(max)",
            nullable: true);
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping the column discards any settings already stored in it.
        migrationBuilder.DropColumn(
            name: "ExtendedSettings",
            table: "TableSettings");
    }
}
