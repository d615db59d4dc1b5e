// Stands in for Elsa 3 (Elsa.EntityFrameworkCore.SqlServer, Elsa.EntityFrameworkCore.PostgreSql): choosing
// the database of Elsa's EF Core persistence. No-op: the stand-in keeps its state in memory.

namespace Elsa.EntityFrameworkCore.Extensions;

public static class ProviderExtensions
{
    public static void UseSqlServer(this PersistenceFeatureBase feature, string connectionString, ElsaDbContextOptions? options = null)
    {
    }

    public static void UsePostgreSql(this PersistenceFeatureBase feature, string connectionString, ElsaDbContextOptions? options = null)
    {
    }
}
