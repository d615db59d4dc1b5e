/*
 * Adds a nullable DeletedAt datetime2 column to the WorkDefinition table when applied, and removes
 * it again when rolled back, so Up and Down must stay symmetric.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;
using System;

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextMsSqlMigrations
{
    /// <inheritdoc />
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20250723151714_Add_SoftDelete_To_WorkDefintion")]
    public partial class Add_SoftDelete_To_WorkDefintion : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so existing rows simply get null and no default value has to
            // be supplied.
            migrationBuilder.AddColumn<DateTime>(
                name: "DeletedAt",
                table: "WorkDefinition",
                type: "datetime2",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any DeletedAt values written since Up ran; rolling back
            // does not keep them.
            migrationBuilder.DropColumn(
                name: "DeletedAt",
                table: "WorkDefinition");
        }
    }
}
