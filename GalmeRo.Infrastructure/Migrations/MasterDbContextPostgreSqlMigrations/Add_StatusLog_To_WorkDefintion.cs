/*
 * Replaces the boolean IsDetailedLog column on WorkDefinition with an integer LoggingMode column,
 * carrying each row's setting across, and Down reverses the change. Each direction adds the new
 * column, converts the values with SQL, then drops the old column, so no row loses its setting.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextPostgreSqlMigrations
{
    /// <inheritdoc />
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20251007142354_Add_StatusLog_To_WorkDefintion")]
    public partial class Add_StatusLog_To_WorkDefintion : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default of 0 only fills existing rows until the UPDATE below sets their real
            // values.
            migrationBuilder.AddColumn<int>(
                name: "LoggingMode",
                table: "WorkDefinition",
                type: "integer",
                nullable: false,
                defaultValue: 0);
            
            // A row with IsDetailedLog true gets mode 0, and a row with false gets mode 2.
            migrationBuilder.Sql("UPDATE \"WorkDefinition\"\r\nSET \"LoggingMode\" = CASE WHEN \"IsDetailedLog\" = true THEN 0 ELSE 2 END");
            
            // This runs after the UPDATE because the UPDATE still reads this column.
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
                type: "boolean",
                nullable: false,
                defaultValue: false);
            
            // Only mode 2 becomes false; every other mode value, such as 1, becomes true.
            migrationBuilder.Sql("UPDATE \"WorkDefinition\"\r\nSET \"IsDetailedLog\" = CASE WHEN \"LoggingMode\" = 2 THEN false ELSE true END");
            
            // This is dropped last because the UPDATE above reads it.
            migrationBuilder.DropColumn(
                name: "LoggingMode",
                table: "WorkDefinition");
        }
    }
}
