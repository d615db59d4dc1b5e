using AppAny.Quartz.EntityFrameworkCore.Migrations.PostgreSQL;
using Microsoft.EntityFrameworkCore;

namespace GalmeRo.Infrastructure.Data;

public class MasterDbContextPostgreSql : MasterDbContextBase
{
    public MasterDbContextPostgreSql(DbContextOptions options) : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);
        
        // The base model is built first, then the Quartz scheduler tables are added with
        // PostgreSQL column types.
        modelBuilder.AddQuartz(builder => builder.UsePostgreSql());
    }
}
