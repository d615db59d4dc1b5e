/*
 * An Entity Framework Core migration for the PostgreSQL master context that adds an index on the
 * WorkflowSchema IsDeleted column, and removes it again on rollback.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    /// <inheritdoc />
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20260312114207_Add_IsDeleted_Index_To_WorkflowSchema")]
    public partial class Add_IsDeleted_Index_To_WorkflowSchema : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The unique flag is not set, so the index is non-unique and many rows may share the
            // same IsDeleted value.
            migrationBuilder.CreateIndex(
                name: "IX_WorkflowSchema_IsDeleted",
                table: "WorkflowSchema",
                column: "IsDeleted");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The index name and table must match those in Up so that rolling back drops exactly
            // the index this migration created.
            migrationBuilder.DropIndex(
                name: "IX_WorkflowSchema_IsDeleted",
                table: "WorkflowSchema");
        }
    }
}
