/*
 * Persists ASP.NET Core Data Protection keys through EF Core by implementing
 * IDataProtectionKeyContext, whose DataProtectionKeys set holds the stored key ring.
 */
using Microsoft.AspNetCore.DataProtection.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;

namespace GalmeRo.Infrastructure.Data;

public class DataProtectionKeysDbContextBase : DbContext, IDataProtectionKeyContext
{
    public DataProtectionKeysDbContextBase(DbContextOptions<DataProtectionKeysDbContextBase> options) : base(options)
    {
    }

    /// <summary>
    /// This constructor accepts non-generic options, so the MsSql and PostgreSql subclasses can
    /// each register and pass their own typed options.
    /// </summary>
    protected DataProtectionKeysDbContextBase(DbContextOptions options) : base(options)
    {
    }

    public DbSet<DataProtectionKey> DataProtectionKeys { get; set; }
}

public class DataProtectionKeysDbContextMsSql : DataProtectionKeysDbContextBase
{
    public DataProtectionKeysDbContextMsSql(DbContextOptions<DataProtectionKeysDbContextMsSql> options) : base(options)
    {
    }
}

public class DataProtectionKeysDbContextPostgreSql : DataProtectionKeysDbContextBase
{
    public DataProtectionKeysDbContextPostgreSql(DbContextOptions<DataProtectionKeysDbContextPostgreSql> options) : base(options)
    {
    }
}
