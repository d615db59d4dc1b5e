using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations
{
    /// <inheritdoc />
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20250716131356_ViewsForWorkDefinitions")]
    [MasterVersion("3.2")]
    public partial class ViewsForWorkDefinitions : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Serves the per-definition grouping in the view below.
            migrationBuilder.CreateIndex(
                name: "IX_WorkItem_WorkDefinitionId",
                table: "WorkItem",
                column: "WorkDefinitionId");

            // The highest Id per work definition is treated as the latest item, so this assumes
            // Ids grow with insertion order.
            migrationBuilder.Sql(@"CREATE VIEW [LastWorkItemsByWorkDefinitionView]
AS
SELECT
    Id,
    WorkDefinitionId,
    WorkStatus,
    StartType,
    CreationTime,
    ExecutionEndTime
FROM WorkItem AS WI
WHERE WI.Id IN
    (SELECT MAX(Id) FROM WorkItem
    GROUP BY WorkDefinitionId)");

            // Hosts with no matching agents get no row rather than a zero count.
            migrationBuilder.Sql(@"CREATE VIEW [ConnectedAgentsView]
AS
SELECT
    HostId, COUNT(Id) AS 'ConnectedAgentsCount' 
FROM Agent
WHERE HostId IS NOT NULL AND IsDeleted = 0 AND State IN (2,3)
GROUP BY HostId");

            // One row per agent and agent group. Access group ids are gathered into a JSON array
            // text such as [4,7]; JSON_QUERY marks it as JSON so FOR JSON output nests it instead
            // of quoting it. Groups without access groups give NULL.
            migrationBuilder.Sql(@"CREATE VIEW [WorkDefinitionAgentsView]
AS
SELECT
    A.Id AS 'AgentId',
    A.Name AS 'AgentName',
    A.Action AS 'AgentAction',
    A.ClientVersion AS 'ClientVersion',
    A.State AS 'AgentState',
    AG.Id AS 'AgentGroupId',
    ACGTOAG0.ACGArray AS 'AccessGroupsIds',
    H.Id AS 'HostId',
    H.Name AS 'HostName',
    H.AgentsLimit AS 'HostAgentsLimit'
FROM Agent AS A
LEFT JOIN AgentGroupAgent AS AGA
    ON A.Id = AGA.AgentId AND A.IsDeleted = 0
JOIN AgentGroup AS AG
    ON AG.Id = AGA.AgentGroupId
LEFT JOIN
    (SELECT ACGTOAG.AgentGroupId,
    JSON_QUERY('[' + STRING_AGG(CAST(ACGTOAG.AccessGroupId AS NVARCHAR(MAX)), ',') + ']') AS ACGArray
FROM AccessGroupToAgentGroup AS ACGTOAG
GROUP BY ACGTOAG.AgentGroupId) AS ACGTOAG0
    ON AG.Id = ACGTOAG0.AgentGroupId
LEFT JOIN Host AS H
    ON A.HostId = H.Id");

        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops the views in reverse creation order before removing the index.
            migrationBuilder.Sql(@"DROP VIEW [WorkDefinitionAgentsView]");
            migrationBuilder.Sql(@"DROP VIEW [ConnectedAgentsView]");
            migrationBuilder.Sql(@"DROP VIEW [LastWorkItemsByWorkDefinitionView]");
            migrationBuilder.DropIndex("IX_WorkItem_WorkDefinitionId", table: "WorkItem");
        }
    }
}
