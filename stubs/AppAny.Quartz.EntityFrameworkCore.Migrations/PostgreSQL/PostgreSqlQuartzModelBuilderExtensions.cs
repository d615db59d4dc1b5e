// Stand-in for the AppAny.Quartz.EntityFrameworkCore.Migrations.PostgreSQL package (not served by any
// registry here): adds Quartz's job-store tables with PostgreSQL names and types to a model.

using Microsoft.EntityFrameworkCore;

namespace AppAny.Quartz.EntityFrameworkCore.Migrations.PostgreSQL;

public static class PostgreSqlQuartzModelBuilderExtensions
{
    public static ModelBuilder AddQuartz(this ModelBuilder modelBuilder, Action<QuartzModelBuilder> configure)
    {
        configure(new QuartzModelBuilder(modelBuilder));
        return modelBuilder;
    }

    public static QuartzModelBuilder UsePostgreSql(this QuartzModelBuilder builder, string prefix = "qrtz_", string? schema = null)
        => builder.Map(sqlServer: false, prefix, schema);
}
