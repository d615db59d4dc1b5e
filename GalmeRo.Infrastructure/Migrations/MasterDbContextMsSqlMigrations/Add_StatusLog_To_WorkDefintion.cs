using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextMsSqlMigrations
{
    /// <inheritdoc />
    [GalmeRo.Infrastructure.Attributes.MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20251007142202_Add_StatusLog_To_WorkDefintion")]
    public partial class Add_StatusLog_To_WorkDefintion : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default 0 only fills existing rows until the UPDATE below sets their real mode.
            migrationBuilder.AddColumn<int>(
                name: "LoggingMode",
                table: "WorkDefinition",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Runs after LoggingMode exists and before IsDetailedLog is dropped, so the old switch
            // can still be read; detailed (true) becomes mode 0 and false becomes mode 2. SQL Server
            // converts the 'true' literal for the bit column.
            migrationBuilder.Sql("UPDATE WorkDefinition\r\nSET LoggingMode = CASE WHEN IsDetailedLog = 'true' THEN 0 ELSE 2 END");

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

            // Only mode 2 restores false; every other mode, including any Up never writes,
            // restores true.
            migrationBuilder.Sql("UPDATE WorkDefinition\r\nSET IsDetailedLog = CASE WHEN LoggingMode = 2 THEN 'false' ELSE 'true' END");

            migrationBuilder.DropColumn(
                name: "LoggingMode",
                table: "WorkDefinition");
        }
    }
}
