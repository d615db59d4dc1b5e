/*
 * EF Core migration for the PostgreSQL master database that adds four nullable text columns to the
 * AuditLog table in Up, while Down drops the same four columns along with any values stored in
 * them.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using GalmeRo.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Infrastructure.Attributes;
using Microsoft.EntityFrameworkCore.Migrations;

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20250822085820_Add_AuditLog_Detailed_Fields")]
    [MasterVersion("3.2")]
    public partial class Add_AuditLog_Detailed_Fields : Migration
    {
        /// <summary>
        /// Because the columns are nullable, existing AuditLog rows get null in each new column and
        /// no default value is needed.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // PostgreSQL "text" is an unbounded string type, so stored values have no
            // database-level length limit.
            migrationBuilder.AddColumn<string>(
                name: "EntityName",
                table: "AuditLog",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "PropertyName",
                table: "AuditLog",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "OldValue",
                table: "AuditLog",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "NewValue",
                table: "AuditLog",
                type: "text",
                nullable: true);
        }

        /// <summary>
        /// Columns are dropped by name, so dropping them in a different order from the adds gives
        /// the same schema.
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
}
