/*
 * EF Core schema migration for the master MS SQL context, tagged as master version 3.2, that
 * indexes WorkflowSchema by IsDeleted.
 */
namespace GalmeRo.Infrastructure.MasterMigrations;

using Attributes;
using Data;

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

/// <summary>Добавляет индекс IsDeleted в таблицу WorkflowSchema</summary> 
[MasterVersion("3.2")]
[DbContext(typeof(MasterDbContextMsSql))]
[Migration("20260312113935_Add_IsDeleted_Index_To_WorkflowSchema")]
public partial class Add_IsDeleted_Index_To_WorkflowSchema : Migration
{
    /// <summary>
    /// No unique flag is set, so the index is non-unique and allows many rows with the same
    /// IsDeleted value.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder)
      => migrationBuilder.CreateIndex(
        name:    "IX_WorkflowSchema_IsDeleted",
        table:   "WorkflowSchema",
        column:  "IsDeleted");

    /// <summary>
    /// Name and table must match Up exactly, or rollback fails to find the index.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
      => migrationBuilder.DropIndex(
        name:  "IX_WorkflowSchema_IsDeleted",
        table: "WorkflowSchema");
}
