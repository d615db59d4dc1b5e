// Stand-in for the AppAny.Quartz.EntityFrameworkCore.Migrations.SqlServer package (not served by any
// registry here): adds Quartz's job-store tables with SQL Server names and types to a model.

using Microsoft.EntityFrameworkCore;

namespace AppAny.Quartz.EntityFrameworkCore.Migrations.SqlServer;

public static class SqlServerQuartzModelBuilderExtensions
{
    public static ModelBuilder AddQuartz(this ModelBuilder modelBuilder, Action<QuartzModelBuilder> configure)
    {
        configure(new QuartzModelBuilder(modelBuilder));
        return modelBuilder;
    }

    public static QuartzModelBuilder UseSqlServer(this QuartzModelBuilder builder, string prefix = "QRTZ_", string? schema = null)
        => builder.Map(sqlServer: true, prefix, schema);
}
