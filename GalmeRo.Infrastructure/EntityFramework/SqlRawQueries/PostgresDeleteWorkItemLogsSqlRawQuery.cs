/*
 * Builds a PostgreSQL script that drops the oldest work item log rows while holding an exclusive
 * table lock. It copies the kept rows to a temp table, truncates the log table, then reinserts
 * them.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Common;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.Attributes;

namespace GalmeRo.Infrastructure.EntityFramework.SqlRawQueries;

[SqlProvider(SqlProvider.PostgreSQL)]
public class PostgresDeleteWorkItemLogsSqlRawQuery : IRawSqlQuery<DeleteWorkItemLogsSqlParameters>
{
    public FormattableString GetQueryString(DeleteWorkItemLogsSqlParameters parameters)
    {
        // The count is an interpolation hole, so it can be bound as a parameter rather than
        // spliced into the text. A count of zero keeps every row, and SELECT * reinsertion relies
        // on matching column order.
        return
$@"LOCK TABLE ""WorkItemLog"" IN ACCESS EXCLUSIVE MODE;

CREATE TEMP TABLE ""Logs_to_keep"" AS
    SELECT * 
    FROM ""WorkItemLog""
	WHERE ""Id"" NOT IN (
            SELECT ""Id"" FROM ""WorkItemLog"" ORDER BY ""Time"" ASC LIMIT {parameters.DeletedLogsCount}
        );

TRUNCATE TABLE ""WorkItemLog"";
INSERT INTO ""WorkItemLog""  SELECT * FROM ""Logs_to_keep"";
DROP TABLE IF EXISTS ""Logs_to_keep"";";
    }
}
