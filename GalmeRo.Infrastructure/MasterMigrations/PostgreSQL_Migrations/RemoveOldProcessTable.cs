using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations;

[MasterVersion("3.2")]
[DbContext(typeof(MasterDbContextPostgreSql))]
[Migration("20251028115351_RemoveOldProcessTable")]
public partial class RemoveOldProcessTable : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Drops the table with all its rows; no model maps it any more.
        migrationBuilder.DropTable(
            name: "OldProcess");
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Recreates the table as Initial created it; its rows are not restored.
        migrationBuilder.CreateTable(
            name: "OldProcess",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_OldProcess", x => x.Id);
            });
    }
}
