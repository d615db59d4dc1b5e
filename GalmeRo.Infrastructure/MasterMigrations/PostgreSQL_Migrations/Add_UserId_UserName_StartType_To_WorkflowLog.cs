using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations;

[MasterVersion("3.2")]
[DbContext(typeof(MasterDbContextPostgreSql))]
[Migration("20251114173929_Add_UserId_UserName_StartType_To_WorkflowLog")]
public partial class Add_UserId_UserName_StartType_To_WorkflowLog : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.AddColumn<string>(
            name: "UserId",
            table: "WorkflowLog",
            type: "text",
            nullable: true);

        migrationBuilder.AddColumn<string>(
            name: "UserName",
            table: "WorkflowLog",
            type: "text",
            nullable: true);

        // Existing log rows get start type 0.
        migrationBuilder.AddColumn<int>(
            name: "StartType",
            table: "WorkflowLog",
            type: "integer",
            nullable: false,
            defaultValue: 0);
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropColumn(
            name: "UserId",
            table: "WorkflowLog");

        migrationBuilder.DropColumn(
            name: "UserName",
            table: "WorkflowLog");

        migrationBuilder.DropColumn(
            name: "StartType",
            table: "WorkflowLog");
    }
}
