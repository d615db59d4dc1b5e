/*
 * Adds an index on WorkItem.WorkDefinitionId and three PostgreSQL views written as raw SQL, and
 * Down removes them in reverse order. One view keeps one work item per work definition, one counts
 * agents per host, and one joins each agent to its group, access groups and host. Since the views
 * read columns by name, renaming or dropping those columns needs these views dropped or rewritten
 * first.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using GalmeRo.Infrastructure.Data;
using GalmeRo.Infrastructure.Attributes;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations;

[DbContext(typeof(MasterDbContextPostgreSql))]
[Migration("20250716131815_ViewsForWorkDefinitions")]
[MasterVersion("3.2")]
public partial class ViewsForWorkDefinitions : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Serves lookups and grouping by WorkDefinitionId, such as the grouping done in the first
        // view.
        migrationBuilder.CreateIndex(
            name: "IX_WorkItem_WorkDefinitionId",
            table: "WorkItem",
            column: "WorkDefinitionId");

        // "Last" means highest Id, not latest CreationTime: items 5 and 9 for one definition give
        // only row 9. Rows with a null WorkDefinitionId form one group of their own.
        migrationBuilder.Sql("CREATE VIEW \"LastWorkItemsByWorkDefinitionView\"\r\nAS\r\nSELECT\r\n    \"WI\".\"Id\",\r\n    \"WI\".\"WorkDefinitionId\",\r\n    \"WI\".\"WorkStatus\",\r\n    \"WI\".\"StartType\",\r\n    \"WI\".\"CreationTime\",\r\n    \"WI\".\"ExecutionEndTime\"\r\nFROM \"WorkItem\" AS \"WI\"\r\nWHERE \"WI\".\"Id\" IN\r\n    (SELECT MAX(\"Id\") FROM \"WorkItem\"\r\n    GROUP BY \"WorkDefinitionId\")", false);

        // Counts only non-deleted agents with a host and State 2 or 3; hosts with no such agent
        // get no row, not a zero.
        migrationBuilder.Sql("CREATE VIEW \"ConnectedAgentsView\"\r\nAS\r\nSELECT\r\n    \"HostId\", COUNT(\"Id\") AS \"ConnectedAgentsCount\" \r\nFROM \"Agent\"\r\nWHERE \"HostId\" IS NOT NULL AND \"IsDeleted\" = False AND \"State\" IN (2,3)\r\nGROUP BY \"HostId\"", false);

        // The inner join to AgentGroup needs a matching AgentGroupAgent row, so deleted agents and
        // agents in no group give no row, and an agent in two groups gives two. AccessGroupsIds is
        // null when the group has no access groups.
        migrationBuilder.Sql("CREATE VIEW \"WorkDefinitionAgentsView\"\r\nAS\r\nSELECT\r\n    \"A\".\"Id\" AS \"AgentId\",\r\n    \"A\".\"Name\" AS \"AgentName\",\r\n    \"A\".\"Action\" AS \"AgentAction\",\r\n    \"A\".\"ClientVersion\" AS \"ClientVersion\",\r\n    \"A\".\"State\" AS \"AgentState\",\r\n    \"AG\".\"Id\" AS \"AgentGroupId\",\r\n    \"ACGTOAG0\".\"ACGArray\" AS \"AccessGroupsIds\",\r\n    \"H\".\"Id\" AS \"HostId\",\r\n    \"H\".\"Name\" AS \"HostName\",\r\n    \"H\".\"AgentsLimit\" AS \"HostAgentsLimit\"\r\nFROM \"Agent\" AS \"A\"\r\nLEFT JOIN \"AgentGroupAgent\" AS \"AGA\"\r\n    ON \"A\".\"Id\" = \"AGA\".\"AgentId\" AND \"A\".\"IsDeleted\" = False\r\nJOIN \"AgentGroup\" AS \"AG\"\r\n    ON \"AG\".\"Id\" = \"AGA\".\"AgentGroupId\"\r\nLEFT JOIN\r\n    (SELECT \"ACGTOAG\".\"AgentGroupId\",\r\n    array_agg(\"ACGTOAG\".\"AccessGroupId\") AS \"ACGArray\"\r\nFROM \"AccessGroupToAgentGroup\" AS \"ACGTOAG\"\r\nGROUP BY \"ACGTOAG\".\"AgentGroupId\") AS \"ACGTOAG0\"\r\n    ON \"AG\".\"Id\" = \"ACGTOAG0\".\"AgentGroupId\"\r\nLEFT JOIN \"Host\" AS \"H\"\r\n    ON \"A\".\"HostId\" = \"H\".\"Id\"", false);
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Views are dropped before the index, undoing Up in reverse.
        migrationBuilder.Sql("DROP VIEW \"WorkDefinitionAgentsView\";", false);
        migrationBuilder.Sql("DROP VIEW \"ConnectedAgentsView\";", false);
        migrationBuilder.Sql("DROP VIEW \"LastWorkItemsByWorkDefinitionView\";", false);

        migrationBuilder.DropIndex(
            name: "IX_WorkItem_WorkDefinitionId",
            table: "WorkItem");
    }
}
