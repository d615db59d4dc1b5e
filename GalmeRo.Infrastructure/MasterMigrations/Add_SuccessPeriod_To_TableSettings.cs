/*
 * EF Core migration for the MSSQL master context that adds an integer SuccessPeriod column to
 * TableSettings when applied and removes it when reverted, so both directions leave the schema as
 * the other found it.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations
{
    /// <inheritdoc />
    [MasterVersion("3.2.1")]
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20260415191605_Add_SuccessPeriod_To_TableSettings")]
    public partial class Add_SuccessPeriod_To_TableSettings : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows simply get NULL and no default value is needed.
            migrationBuilder.AddColumn<int>(
                name: "SuccessPeriod",
                table: "TableSettings",
                type: "int",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reverting discards any SuccessPeriod values already stored.
            migrationBuilder.DropColumn(
                name: "SuccessPeriod",
                table: "TableSettings");
        }
    }
}
