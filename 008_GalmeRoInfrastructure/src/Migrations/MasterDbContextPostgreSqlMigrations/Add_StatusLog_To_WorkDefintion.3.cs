using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextPostgreSqlMigrations
{
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20251007142354_Add_StatusLog_To_WorkDefintion")]
    [MasterVersion("3.2")]
    public partial class Add_StatusLog_To_WorkDefintion : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default 0 fills existing rows until the update below overwrites them.
            migrationBuilder.AddColumn<int>(
                name: "LoggingMode",
                table: "WorkDefinition",
                type: "integer",
                nullable: false,
                defaultValue: 0);


            // Runs after the new column exists and before the flag is dropped, because it reads
            // both. Detailed rows become 0 and every other row becomes 2.
            migrationBuilder.Sql("UPDATE \"WorkDefinition\"\nSET \"LoggingMode\" = CASE WHEN \"IsDetailedLog\" = true THEN 0 ELSE 2 END");

            migrationBuilder.DropColumn(
                name: "IsDetailedLog",
                table: "WorkDefinition");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<bool>(
                name: "IsDetailedLog",
                table: "WorkDefinition",
                type: "boolean",
                nullable: false,
                defaultValue: false);


            // Only mode 2 maps back to false. Any other mode, including values that never came
            // from the flag, becomes true, so a round trip keeps only the detailed-or-not split.
            migrationBuilder.Sql("UPDATE \"WorkDefinition\"\nSET \"IsDetailedLog\" = CASE WHEN \"LoggingMode\" = 2 THEN false ELSE true END");

            migrationBuilder.DropColumn(
                name: "LoggingMode",
                table: "WorkDefinition");
        }
    }
}
