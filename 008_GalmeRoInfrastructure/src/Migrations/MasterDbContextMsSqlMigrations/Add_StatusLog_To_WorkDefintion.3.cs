using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextMsSqlMigrations
{
    /// <inheritdoc />
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20251007142202_Add_StatusLog_To_WorkDefintion")]
    public partial class Add_StatusLog_To_WorkDefintion : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default of 0 only fills existing rows until the update below overwrites them.
            migrationBuilder.AddColumn<int>(
                name: "LoggingMode",
                table: "WorkDefinition",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Order matters: the new column must exist before this copy and the old one is dropped
            // only after it. A detailed-log row becomes mode 0, every other row mode 2; the 'true'
            // literal relies on SQL Server converting it for the bit column.
            migrationBuilder.Sql("UPDATE WorkDefinition\nSET LoggingMode = CASE WHEN IsDetailedLog = 'true' THEN 0 ELSE 2 END");

            migrationBuilder.DropColumn(
                name: "IsDetailedLog",
                table: "WorkDefinition");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<bool>(
                name: "IsDetailedLog",
                table: "WorkDefinition",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // Mode 2 maps back to false and every other mode to true, so a round trip restores
            // each original flag.
            migrationBuilder.Sql("UPDATE WorkDefinition\nSET IsDetailedLog = CASE WHEN LoggingMode = 2 THEN 'false' ELSE 'true' END");

            migrationBuilder.DropColumn(
                name: "LoggingMode",
                table: "WorkDefinition");
        }
    }
}
