/*
 * Migrates stored entities of one IStoredEntity class type, returns a BackgroundProcessState, and
 * accepts a cancellation token.
 */
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IStorableEntitiesMigrator
    {
        Task<BackgroundProcessState> MigrateAsync<T>(CancellationToken cancellationToken) where T : class, IStoredEntity;
    }
}
