/*
 * EF Core migration for the MS SQL master context that ensures a Setting row of type 51 exists
 * with value 'true', and removes rows of that type on rollback.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextMsSqlMigrations
{

    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20260609104752_Add_UseCvsExportLimit_To_Settings")]
    [MasterVersion("3.2.2")]
    public partial class Add_UseCvsExportLimit_To_Settings : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The existence check keeps reruns from adding a duplicate row and leaves any existing
            // value for type 51 unchanged.
            migrationBuilder.Sql(@"IF NOT EXISTS (
    SELECT 1
    FROM Setting
    WHERE SettingType = 51
)
BEGIN
    INSERT INTO Setting (SettingType, Value)
    VALUES (51, 'true');
END");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Deletes every type-51 row, including one that existed before Up ran, so any earlier
            // value is lost rather than restored.
            migrationBuilder.Sql(@"DELETE FROM Setting
WHERE SettingType = 51;");
        }
    }
}
