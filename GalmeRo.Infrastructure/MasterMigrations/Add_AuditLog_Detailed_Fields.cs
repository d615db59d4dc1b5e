using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.MasterMigrations;

// No SQL Server piece gives this migration's id: it is the PostgreSQL migration's id, which sorts
// to the same place in this chain.
[DbContext(typeof(MasterDbContextMsSql))]
[Migration("20250822085820_Add_AuditLog_Detailed_Fields")]
[MasterVersion("3.2")]
public partial class Add_AuditLog_Detailed_Fields : Migration
{
    /// <summary>
    /// Adds four nullable text columns to AuditLog. Rows already in the table keep NULL in all
    /// four, so older audit entries have no detail.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.AddColumn<string>(
            name: "EntityName",
            table: "AuditLog",
            type: "nvarchar(max)",
            nullable: true);

        migrationBuilder.AddColumn<string>(
            name: "PropertyName",
            table: "AuditLog",
            type: "nvarchar(max)",
            nullable: true);

        migrationBuilder.AddColumn<string>(
            name: "OldValue",
            table: "AuditLog",
            type: "nvarchar(max)",
            nullable: true);

        migrationBuilder.AddColumn<string>(
            name: "NewValue",
            table: "AuditLog",
            type: "nvarchar(max)",
            nullable: true);
    }

    /// <summary>
    /// Dropping the four columns discards any detail stored in them.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropColumn(
            name: "EntityName",
            table: "AuditLog");

        migrationBuilder.DropColumn(
            name: "NewValue",
            table: "AuditLog");

        migrationBuilder.DropColumn(
            name: "OldValue",
            table: "AuditLog");

        migrationBuilder.DropColumn(
            name: "PropertyName",
            table: "AuditLog");
    }
}
