using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Common;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.Attributes;

namespace GalmeRo.Infrastructure.EntityFramework.SqlRawQueries;

/// <summary>
/// Copies the rows to keep into a real table, truncates, and reinserts with the old Ids kept. If
/// the batch stops partway, the transaction is rolled back and Logs_to_keep is not left behind.
/// </summary>
[SqlProvider(SqlProvider.MSSQL)]
public class MsSqlDeleteWorkItemLogsSqlRawQuery : IRawSqlQuery<DeleteWorkItemLogsSqlParameters>
{
    public FormattableString GetQueryString(DeleteWorkItemLogsSqlParameters parameters)
    {
        return 
    $@"SET XACT_ABORT ON;
BEGIN TRANSACTION;

SELECT * INTO [Logs_to_keep]
FROM [WorkItemLog] WITH (TABLOCKX, HOLDLOCK)
WHERE
    Id NOT IN (SELECT TOP({parameters.DeletedLogsCount}) Id FROM [WorkItemLog] ORDER BY [Time] ASC);

TRUNCATE TABLE [WorkItemLog];

SET IDENTITY_INSERT [WorkItemLog] ON;
INSERT INTO [WorkItemLog] WITH (TABLOCK) (
    [Id]
    ,[Level]
    ,[Time]
    ,[Message]
    ,[WorkItemId]
    ,[WorkDefinitionId]
    ,[WorkDefinitionName]
    ,[ProjectId]
    ,[ProjectName]
    ,[AgentId]
    ,[AgentName])
SELECT [Id]
    ,[Level]
    ,[Time]
    ,[Message]
    ,[WorkItemId]
    ,[WorkDefinitionId]
    ,[WorkDefinitionName]
    ,[ProjectId]
    ,[ProjectName]
    ,[AgentId]
    ,[AgentName] FROM [Logs_to_keep];
SET IDENTITY_INSERT [WorkItemLog] OFF;

IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[Logs_to_keep]') AND type in (N'U'))
    DROP TABLE [Logs_to_keep];

COMMIT TRANSACTION;";
    }
}
