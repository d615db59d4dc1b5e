/*
 * Immutable parameter holding how many of the oldest work item log rows the delete queries remove.
 */
using GalmeRo.Common.Infrastructure;

namespace GalmeRo.Infrastructure.EntityFramework.SqlRawQueries;

public class DeleteWorkItemLogsSqlParameters : IRawSqlQueryParametersObject
{
    public int DeletedLogsCount { get; }
    
    public DeleteWorkItemLogsSqlParameters(int deletedLogsCount)
    {
        DeletedLogsCount = deletedLogsCount;
    }
}
