using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    /// <summary>
    /// Инициализирует настройку 'Включена ли поддержка Active Directory' на сайте.
    /// </summary>
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20251124151339_Add_ActiveDirectoryEnabled_To_Setting")]
    public partial class Add_ActiveDirectoryEnabled_To_Setting : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Inserts setting type 46 as 'true' only when type 37 or 44 already holds 'true' or
            // 'True' and no row of type 46 exists, so an explicitly stored value is never
            // overwritten and a rerun adds no duplicate. Any other spelling, such as 'TRUE',
            // leaves the new setting absent.
            migrationBuilder.Sql(@"DO $$
BEGIN
    IF EXISTS (
        SELECT 1 
        FROM ""Setting"" 
        WHERE ""SettingType"" IN (37, 44) 
          AND ""Value"" IN ('true', 'True')
    )
    AND NOT EXISTS (
        SELECT 1 
        FROM ""Setting"" 
        WHERE ""SettingType"" = 46
    )
    THEN
        INSERT INTO ""Setting"" (""SettingType"", ""Value"")
        VALUES (46, 'true');
    END IF;
END $$;", suppressTransaction: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Removes every type 46 row, including ones stored after the upgrade, not only the row
            // Up inserted.
            migrationBuilder.Sql(@"DELETE FROM ""Setting""
WHERE ""SettingType"" = 46;", suppressTransaction: false);
        }
    }
}
