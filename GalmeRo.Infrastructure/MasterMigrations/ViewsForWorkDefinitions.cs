/*
 * Adds an index on WorkItem.WorkDefinitionId and three read-only SQL Server views for the master
 * database; Down removes them in the reverse order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations
{
    /// <inheritdoc />
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20250716131356_ViewsForWorkDefinitions")]
    public partial class ViewsForWorkDefinitions : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Indexes the column that the first view groups by.
            migrationBuilder.CreateIndex(
                name: "IX_WorkItem_WorkDefinitionId",
                table: "WorkItem",
                column: "WorkDefinitionId");

            // "Last" means the highest Id per WorkDefinitionId, not the latest CreationTime: rows
            // with Ids 4 and 9 for one definition yield only row 9.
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


            // Counts non-deleted, hosted agents with State 2 or 3, giving one row per host; hosts
            // without such agents get no row.
            migrationBuilder.Sql(@"CREATE VIEW [ConnectedAgentsView]
AS
SELECT
    HostId, COUNT(Id) AS 'ConnectedAgentsCount' 
FROM Agent
WHERE HostId IS NOT NULL AND IsDeleted = 0 AND State IN (2,3)
GROUP BY HostId");

            // Deleted or ungrouped agents get no AgentGroup match and drop out through the inner
            // join, while an agent in two groups appears twice. AccessGroupsIds is a JSON array
            // such as [3,7], or null when the group has no access groups.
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
            // The views are dropped before the index they read from.
            migrationBuilder.Sql(@"DROP VIEW [WorkDefinitionAgentsView]");

            migrationBuilder.Sql(@"DROP VIEW [ConnectedAgentsView]");

            migrationBuilder.Sql(@"DROP VIEW [LastWorkItemsByWorkDefinitionView]");

            // Reverses the first step of Up.
            migrationBuilder.DropIndex(
                name: "IX_WorkItem_WorkDefinitionId",
                table: "WorkItem");
        }
    }
}
