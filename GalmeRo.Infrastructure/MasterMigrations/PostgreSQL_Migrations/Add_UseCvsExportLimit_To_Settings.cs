/*
 * Seeds a default row in the master PostgreSQL "Setting" table on upgrade and deletes it on
 * rollback, using raw SQL rather than model changes.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Data;
using GalmeRo.Infrastructure.Attributes;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20260609104153_Add_UseCvsExportLimit_To_Settings")]
    [MasterVersion("3.2.2")]
    public partial class Add_UseCvsExportLimit_To_Settings : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The existence check inside the PL/pgSQL block makes the upgrade safe to rerun: an
            // existing type 51 row, whatever its value, is left untouched instead of being
            // duplicated.
            migrationBuilder.Sql(
                @"DO $$
BEGIN
    IF NOT EXISTS (
        SELECT 1 
        FROM ""Setting"" 
        WHERE ""SettingType"" = 51
    )
    THEN
        INSERT INTO ""Setting"" (""SettingType"", ""Value"")
        VALUES (51, 'true');
    END IF;
END
$$;");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rollback removes every type 51 row, including one that existed before the upgrade
            // ran.
            migrationBuilder.Sql(
                @"DO $$
BEGIN
    DELETE FROM ""Setting""
    WHERE ""SettingType"" = 51;
END
$$;");
        }
    }
}
