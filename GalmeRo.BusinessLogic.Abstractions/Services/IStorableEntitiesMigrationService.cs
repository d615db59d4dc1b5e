/*
 * Controls migration of stored entities. It can check availability, return the in-process
 * migration settings as a nullable result, attempt a start reported as a bool, and stop.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IStorableEntitiesMigrationService
    {
        Task<bool> MigrationIsAvailableAsync();
        Task<Models.StoredEntity.StorableEntitiesMigratorSettings?> MigrationInProcessAsync();
        Task<bool> TryStartMigrationAsync(Models.StoredEntity.StorableEntitiesMigratorSettings migrationSettings);
        Task StopMigrationAsync();
    }
}
