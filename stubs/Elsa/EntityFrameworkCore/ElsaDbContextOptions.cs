// Stands in for Elsa 3 (Elsa.EntityFrameworkCore). Elsa kept definitions and instances in its own EF Core
// tables; the stand-in keeps them in memory, so this persistence configuration is accepted and unused.

namespace Elsa.EntityFrameworkCore;

public sealed class ElsaDbContextOptions
{
    public string? SchemaName { get; set; }
}

public abstract class PersistenceFeatureBase
{
    private protected PersistenceFeatureBase()
    {
    }
}
