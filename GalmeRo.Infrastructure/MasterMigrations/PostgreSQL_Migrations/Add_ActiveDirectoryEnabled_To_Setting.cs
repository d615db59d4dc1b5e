/*
 * Migrates the PostgreSQL master database by adding a Setting row of type 46 with value 'true'
 * when a type 37 or type 44 row already holds true, and removes type 46 rows on rollback.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using GalmeRo.Infrastructure.Data;
using GalmeRo.Infrastructure.Attributes;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20251124151339_Add_ActiveDirectoryEnabled_To_Setting")]
    public partial class Add_ActiveDirectoryEnabled_To_Setting : Migration
    {
        /// <summary>
        /// The existence checks and the insert run together in one anonymous PL/pgSQL block, so
        /// rerunning it never adds a second type 46 row.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Only the exact strings 'true' and 'True' match, so 'TRUE' inserts nothing.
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

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Deletes every type 46 row, including any that existed before Up ran.
            migrationBuilder.Sql(@"DELETE FROM ""Setting""
WHERE ""SettingType"" = 46;", suppressTransaction: false);
        }
    }
}
