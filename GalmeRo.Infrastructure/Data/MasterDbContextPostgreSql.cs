/*
 * PostgreSQL variant of the master context, which adapts the base model once it is built. It maps
 * byte-array row versions onto xmin, converts the count columns of two view models through long,
 * starts three identity sequences past their seeded ids, and adds Quartz tables mapped for
 * PostgreSQL.
 */
using AppAny.Quartz.EntityFrameworkCore.Migrations.PostgreSQL;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Idp.Entities;
using GalmeRo.Infrastructure.EntityFramework;

namespace GalmeRo.Infrastructure.Data;

public class MasterDbContextPostgreSql : MasterDbContextBase
{
    public MasterDbContextPostgreSql(DbContextOptions options) : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);

        // PostgreSQL has no rowversion: the [Timestamp] RowVersion columns are read from the row's
        // xmin system column, which PostgreSQL changes on every update.
        foreach (var property in modelBuilder.Model.GetEntityTypes()
                     .SelectMany(entityType => entityType.GetDeclaredProperties())
                     .Where(property => property.ClrType == typeof(byte[]) && property.IsConcurrencyToken
                                        && property.ValueGenerated == ValueGenerated.OnAddOrUpdate)
                     .ToList())
        {
            property.SetColumnName("xmin");
            property.SetColumnType("xid");
            // xid is 32 bits, so the converter reads the first four bytes of the token as a uint
            // and writes a uint back as four bytes. A token shorter than four bytes throws.
            property.SetValueConverter(new ValueConverter<byte[], uint>(
                version => BitConverter.ToUInt32(version, 0),
                xmin => BitConverter.GetBytes(xmin)));
        }

        // count() gives bigint in PostgreSQL.
        modelBuilder.Entity<TopTasksWidgetModel>(entity =>
        {
            // Each count is read and written through long, matching the bigint the query returns.
            entity.Property(row => row.StartsCount).HasConversion<long>();
            entity.Property(row => row.RunningCount).HasConversion<long>();
            entity.Property(row => row.SuccessCount).HasConversion<long>();
            entity.Property(row => row.FailedCount).HasConversion<long>();
            entity.Property(row => row.OtherStatusCount).HasConversion<long>();
        });
        // The same long conversion applies to the single count on the connected agents view.
        modelBuilder.Entity<ConnectedAgentsViewModel>().Property(row => row.ConnectedAgentsCount).HasConversion<long>();

        // The seed rows take explicit ids, which the identity sequences do not see: they start
        // after the seeds.
        modelBuilder.Entity<WarehouseSetting>().Property(setting => setting.Id)
            .HasIdentityOptions(startValue: Constants.DefaultWarehouseSettings.Max(setting => setting.Id) + 1);
        // Example: if the largest seeded Id is 12, the sequence starts at 13. Max throws on an
        // empty collection, so each of these seed sets must hold at least one row.
        modelBuilder.Entity<IdpLanguageOption>().Property(option => option.Id)
            .HasIdentityOptions(startValue: Constants.IdpLanguageOptionsDictionary.Max(option => option.Id) + 1);
        modelBuilder.Entity<WorkQueue>().Property(queue => queue.Id)
            .HasIdentityOptions(startValue: Constants.DefaultWorkQueues.Max(queue => queue.Id) + 1);

        // Quartz tables are added after the provider-specific adjustments above.
        modelBuilder.AddQuartz(builder => builder.UsePostgreSql());
    }
}
