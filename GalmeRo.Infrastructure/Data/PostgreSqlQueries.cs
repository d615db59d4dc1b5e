/*
 * Builds PostgreSQL statements that copy access-group membership between an entity table's
 * comma-separated AccessGroupId column and the join table AccessGroup{name}, in either direction.
 */
namespace GalmeRo.Infrastructure.Data;

public class PostgreSqlQueries
{
    public static string BuildGroupsColumnToEntityGroupTableQuery(string entityName)
    {
        // Double quotes are doubled so the name stays inside its quoted identifier. The table name
        // adds "s" except for "Data": "Agent" reads "Agents".
        var name = entityName?.Replace("\"", "\"\"");
        // The JOIN keeps only ids present in AccessGroups, and a piece that is not an integer
        // makes the ::int cast fail.
        return
            $"INSERT INTO \"AccessGroup{name}\" (\"{name}sId\", \"ModelGroupsId\")\n" +
            $"SELECT \"G\".\"Id\", \"G\".\"GId\"\n" +
            $"FROM (SELECT \"Id\", unnest(string_to_array(\"AccessGroupId\", ','))::int AS \"GId\"\n" +
            $"    FROM \"{name}{(entityName == "Data" ? "" : "s")}\") AS \"G\"\n" +
            $"JOIN \"AccessGroups\" ON \"AccessGroups\".\"Id\" = \"G\".\"GId\"";
    }

    public static string BuildEntityGroupTableToEntityColumnQuery(string entityName)
    {
        var name = entityName?.Replace("\"", "\"\"");
        // Rows without join entries find no match in FROM, so their AccessGroupId is left
        // unchanged. Groups 3 and 7 give "3,7".
        return $"UPDATE \"{name}{(entityName == "Data" ? "" : "s")}\"\n" +
               $"SET \"AccessGroupId\" = NULLIF(t.\"AccessGroupId\", '')\n" +
               $"FROM (\n" +
               $"    SELECT \"{name}sId\", string_agg(\"ModelGroupsId\"::text, ',') AS \"AccessGroupId\"\n" +
               $"    FROM \"AccessGroup{name}\"\n" +
               $"    GROUP BY \"{name}sId\"\n" +
               $"    ) AS t\n" +
               $"WHERE \"Id\" = t.\"{name}sId\";";
    }
}
