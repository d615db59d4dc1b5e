using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations;

[DbContext(typeof(MasterDbContextMsSql))]
[MasterVersion("3.2")]
[Migration("20251124163453_Add_ActiveDirectoryEnabled_To_Setting")]
public partial class Add_ActiveDirectoryEnabled_To_Setting : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Inserts setting 46 only when type 37 or 44 is stored as 'true' or 'True' and no 46 row
        // exists, so rerunning never duplicates it. Other casings such as 'TRUE' are not matched.
        migrationBuilder.Sql(@"IF EXISTS (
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

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Removes every type 46 row, including one that existed before Up ran.
        migrationBuilder.Sql(@"DELETE FROM Setting
WHERE SettingType = 46;");
    }
}
