/*
 * EF Core migration for the PostgreSQL master context that adds a nullable DeletedAt timestamp
 * column to the WorkDefinition table, and drops that column again when rolled back.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextPostgreSqlMigrations
{
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20250723151200_Add_SoftDelete_To_WorkDefintion")]
    [MasterVersion("3.2")]
    public partial class Add_SoftDelete_To_WorkDefintion : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable with no default, so existing rows get NULL and need no backfill.
            migrationBuilder.AddColumn<DateTime>(
                name: "DeletedAt",
                table: "WorkDefinition",
                type: "timestamp with time zone",
                nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any DeletedAt values stored since Up ran.
            migrationBuilder.DropColumn(
                name: "DeletedAt",
                table: "WorkDefinition");
        }
    }
}
