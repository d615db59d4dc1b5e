/*
 * Contract for migrating the master database and cleaning, wiping or seeding its data.
 */
namespace GalmeRo.Infrastructure.EntityFramework;

public interface IMasterDbManager
{
    Task CleanUp();
    Task Wipe();
    Task CleanUpAndRestoreSeedData();
    Task EnsureSeedData();
    void Migrate();
}
