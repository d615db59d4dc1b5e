/*
 * EF Core migration for the master context that adds soft-delete columns to the Host table, a
 * nullable DeletedAt timestamp and a non-null IsDeleted flag, with Down dropping both.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable
namespace GalmeRo.Infrastructure.MasterMigrations
{
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20260114091528_Add_SoftDelete_To_Host")]
    [MasterVersion("3.2")]
    public partial class Add_SoftDelete_To_Host : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows get no deletion time.
            migrationBuilder.AddColumn<DateTime>(
                name: "DeletedAt",
                table: "Host",
                type: "datetime2",
                nullable: true);

            // The false default lets this non-null column be added to a populated table, leaving
            // existing hosts marked as not deleted.
            migrationBuilder.AddColumn<bool>(
                name: "IsDeleted",
                table: "Host",
                type: "bit",
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping both columns discards the recorded deletion state, so hosts soft-deleted
            // before a rollback appear active afterward.
            migrationBuilder.DropColumn(
                name: "DeletedAt",
                table: "Host");

            migrationBuilder.DropColumn(
                name: "IsDeleted",
                table: "Host");
        }
    }
}
