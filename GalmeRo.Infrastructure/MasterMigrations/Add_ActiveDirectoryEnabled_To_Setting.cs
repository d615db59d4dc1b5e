using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.MasterMigrations
{
    /// <summary>
    /// Migration to add the ActiveDirectoryEnabled setting (type 46).
    /// If setting type 37 or 44 is true and no type 46 setting exists yet, sets ActiveDirectoryEnabled to 'true'.
    /// </summary>
    [Migration("20251124163453_Add_ActiveDirectoryEnabled_To_Setting")]
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextMsSql))]
    public partial class Add_ActiveDirectoryEnabled_To_Setting : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Inserts only when no type 46 row exists, so a stored value is never overwritten.
            // Either type 37 or 44 being 'true' or 'True' is enough; other casings such as 'TRUE'
            // are not matched.
            migrationBuilder.Sql(
                @"IF EXISTS (
    SELECT 1 
    FROM Setting 
    WHERE SettingType IN (37, 44) 
      AND Value IN ('true', 'True')
)
AND NOT EXISTS (
    SELECT 1 
    FROM Setting 
    WHERE SettingType = 46
)
BEGIN
    INSERT INTO Setting (SettingType, Value)
    VALUES (46, 'true');
END");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Removes every type 46 row, including one saved after Up ran, not only the row Up
            // inserted.
            migrationBuilder.Sql(
                @"DELETE FROM Setting
WHERE SettingType = 46;");
        }
    }
}
