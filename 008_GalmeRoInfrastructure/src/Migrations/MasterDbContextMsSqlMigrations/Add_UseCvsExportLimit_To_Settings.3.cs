using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextMsSqlMigrations
{
	[MasterVersion("3.2.2")]
	[DbContext(typeof(MasterDbContextMsSql))]
	[Migration("20260609104752_Add_UseCvsExportLimit_To_Settings")]
	public partial class Add_UseCvsExportLimit_To_Settings : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// The existence check keeps a rerun from adding a second row with SettingType 51 and
			// leaves any value already stored for it untouched.
			migrationBuilder.Sql(
				@"IF NOT EXISTS (
    SELECT 1
    FROM Setting
    WHERE SettingType = 51
)
BEGIN
    INSERT INTO Setting (SettingType, Value)
    VALUES (51, 'true');
END");
		}

		protected override void Down(MigrationBuilder migrationBuilder)
		{
			// Removes every row with SettingType 51, including one that existed before Up ran.
			migrationBuilder.Sql(@"DELETE FROM Setting
WHERE SettingType = 51;");
		}
	}
}
