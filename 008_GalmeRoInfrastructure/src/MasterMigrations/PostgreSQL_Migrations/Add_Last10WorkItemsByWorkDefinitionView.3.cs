using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations {
	/// <inheritdoc />
	[MasterVersion("3.2.1")]
	[DbContext(typeof(MasterDbContextPostgreSql))]
	[Migration("20260415140915_Add_Last10WorkItemsByWorkDefinitionView")]
	public partial class Add_Last10WorkItemsByWorkDefinitionView : Migration {
		/// <inheritdoc />
		protected override void Up(MigrationBuilder migrationBuilder) {
			// Filtering by status happens before ranking, so each definition keeps up to ten of
			// its newest matching items and may have fewer. PostgreSQL sorts NULL end times first
			// under DESC, so they would take top places. Ties on end time get an arbitrary order.
			migrationBuilder.Sql(@"    CREATE VIEW ""Last10WorkItemsByWorkDefinitionView""
    AS
    SELECT
        ""Id"",
        ""WorkDefinitionId"",
        ""WorkStatus"",
        ""ExecutionEndTime""
    FROM (
        SELECT
            ""Id"",
            ""WorkDefinitionId"",
            ""WorkStatus"",
            ""ExecutionEndTime"",
            ROW_NUMBER() OVER (
                PARTITION BY ""WorkDefinitionId""
                ORDER BY ""ExecutionEndTime"" DESC
            ) as ""RowNum""
        FROM ""WorkItem""
        WHERE ""WorkStatus"" IN (3,4,8)
    ) AS ""Ranked""
    WHERE ""RowNum"" <= 10");
		}

		/// <inheritdoc />
		protected override void Down(MigrationBuilder migrationBuilder) {
			// Without IF EXISTS, this fails if the view is already gone.
			migrationBuilder.Sql(@"DROP VIEW ""Last10WorkItemsByWorkDefinitionView"";");
		}
	}
}
