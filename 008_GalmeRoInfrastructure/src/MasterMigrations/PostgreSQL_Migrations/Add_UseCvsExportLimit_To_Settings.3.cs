using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    /// <inheritdoc />
    [MasterVersion("3.2.2")]
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20260609104153_Add_UseCvsExportLimit_To_Settings")]
    public partial class Add_UseCvsExportLimit_To_Settings : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Inserts the row only when no SettingType 51 row exists, so running this again or
            // over a store that already has the entry leaves its current Value untouched instead
            // of adding a duplicate.
            migrationBuilder.Sql(@"DO $$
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
            // Deletes every SettingType 51 row, including one that existed before Up ran.
            migrationBuilder.Sql(@"DO $$
BEGIN
    DELETE FROM ""Setting""
    WHERE ""SettingType"" = 51;
END
$$;");
        }
    }
}
