using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    /// <inheritdoc />
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20250716131815_ViewsForWorkDefinitions")]
    public partial class ViewsForWorkDefinitions : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Serves lookups and grouping by WorkDefinitionId, including the view below.
            migrationBuilder.CreateIndex(
                name: "IX_WorkItem_WorkDefinitionId",
                table: "WorkItem",
                column: "WorkDefinitionId");

            // "Latest" means the highest Id per WorkDefinitionId, so this relies on Ids growing
            // with creation order. A null WorkDefinitionId forms its own group.
            migrationBuilder.Sql("CREATE VIEW \"LastWorkItemsByWorkDefinitionView\"\nAS\nSELECT\n    \"WI\".\"Id\",\n    \"WI\".\"WorkDefinitionId\",\n    \"WI\".\"WorkStatus\",\n    \"WI\".\"StartType\",\n    \"WI\".\"CreationTime\",\n    \"WI\".\"ExecutionEndTime\"\nFROM \"WorkItem\" AS \"WI\"\nWHERE \"WI\".\"Id\" IN\n    (SELECT MAX(\"Id\") FROM \"WorkItem\"\n    GROUP BY \"WorkDefinitionId\")");
            // Hosts with no agent in states 2 or 3 are absent rather than listed with a count of
            // zero.
            migrationBuilder.Sql("CREATE VIEW \"ConnectedAgentsView\"\nAS\nSELECT\n    \"HostId\", COUNT(\"Id\") AS \"ConnectedAgentsCount\" \nFROM \"Agent\"\nWHERE \"HostId\" IS NOT NULL AND \"IsDeleted\" = False AND \"State\" IN (2,3)\nGROUP BY \"HostId\"");
            // Deleted agents and agents in no group get no row, because the inner join to
            // AgentGroup needs a matched link. An agent in several groups yields one row per
            // group. AccessGroupsIds is null when the group has no access groups.
            migrationBuilder.Sql("CREATE VIEW \"WorkDefinitionAgentsView\"\nAS\nSELECT\n    \"A\".\"Id\" AS \"AgentId\",\n    \"A\".\"Name\" AS \"AgentName\",\n    \"A\".\"Action\" AS \"AgentAction\",\n    \"A\".\"ClientVersion\" AS \"ClientVersion\",\n    \"A\".\"State\" AS \"AgentState\",\n    \"AG\".\"Id\" AS \"AgentGroupId\",\n    \"ACGTOAG0\".\"ACGArray\" AS \"AccessGroupsIds\",\n    \"H\".\"Id\" AS \"HostId\",\n    \"H\".\"Name\" AS \"HostName\",\n    \"H\".\"AgentsLimit\" AS \"HostAgentsLimit\"\nFROM \"Agent\" AS \"A\"\nLEFT JOIN \"AgentGroupAgent\" AS \"AGA\"\n    ON \"A\".\"Id\" = \"AGA\".\"AgentId\" AND \"A\".\"IsDeleted\" = False\nJOIN \"AgentGroup\" AS \"AG\"\n    ON \"AG\".\"Id\" = \"AGA\".\"AgentGroupId\"\nLEFT JOIN\n    (SELECT \"ACGTOAG\".\"AgentGroupId\",\n    array_agg(\"ACGTOAG\".\"AccessGroupId\") AS \"ACGArray\"\nFROM \"AccessGroupToAgentGroup\" AS \"ACGTOAG\"\nGROUP BY \"ACGTOAG\".\"AgentGroupId\") AS \"ACGTOAG0\"\n    ON \"AG\".\"Id\" = \"ACGTOAG0\".\"AgentGroupId\"\nLEFT JOIN \"Host\" AS \"H\"\n    ON \"A\".\"HostId\" = \"H\".\"Id\"");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Undoes Up in reverse order, dropping the views before the index.
            migrationBuilder.Sql("DROP VIEW \"WorkDefinitionAgentsView\";");
            migrationBuilder.Sql("DROP VIEW \"ConnectedAgentsView\";");
            migrationBuilder.Sql("DROP VIEW \"LastWorkItemsByWorkDefinitionView\";");
            migrationBuilder.DropIndex(
                name: "IX_WorkItem_WorkDefinitionId",
                table: "WorkItem");
        }
    }
}
