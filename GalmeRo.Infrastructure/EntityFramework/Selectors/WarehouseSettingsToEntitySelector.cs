/*
 * Loads WarehouseSettingToEntity rows together with their Setting navigation. The Include default
 * eager-loads Setting, GetFullEntityGraph applies it, and GetById filters the result by Id.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class WarehouseSettingsToEntitySelector : IEntitySelector<WarehouseSettingToEntity>
{
    public IQueryable<WarehouseSettingToEntity> GetFullEntityGraph(IQueryable<WarehouseSettingToEntity> query)
    {
        // Reached only if a caller sets Include to null, which stops Setting from being loaded.
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<WarehouseSettingToEntity?> GetById(long id, IQueryable<WarehouseSettingToEntity> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }

    /// <summary>
    /// Declared after the methods but initialized at construction, so GetFullEntityGraph already
    /// sees the Setting include on its first call.
    /// </summary>
    public Func<IQueryable<WarehouseSettingToEntity>, IIncludableQueryable<WarehouseSettingToEntity, object>>? Include { get; set; } =
        source => source.Include(x => x.Setting);
}
