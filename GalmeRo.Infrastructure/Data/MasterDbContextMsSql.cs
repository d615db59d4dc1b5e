/*
 * SQL Server variant of the master context: it keeps the base model and adds the Quartz scheduler
 * tables mapped for SQL Server.
 */
using AppAny.Quartz.EntityFrameworkCore.Migrations.SqlServer;
using Microsoft.EntityFrameworkCore;

namespace GalmeRo.Infrastructure.Data;

public class MasterDbContextMsSql : MasterDbContextBase
{
    public MasterDbContextMsSql(DbContextOptions options) : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);

        modelBuilder.AddQuartz(builder => builder.UseSqlServer());
    }
}
