/*
 * Builds SQL Server-backed locks from one provider created from the connection string. Each
 * CreateLock call wraps a lock for the given name, so equal names contend across every process
 * that uses that database.
 */
using Medallion.Threading;
using Medallion.Threading.SqlServer;
using GalmeRo.Infrastructure.MasterLockLib.Interfaces;

namespace GalmeRo.Infrastructure.MasterLockLib.Distributed
{
    public class MsSqlLockProvider : IMasterLockProvider
    {
        private readonly IDistributedLockProvider _provider;

        public MsSqlLockProvider(string connectionString)
        {
            _provider = new SqlDistributedSynchronizationProvider(connectionString);
        }

        public IMasterLock CreateLock(string name)
        {
            return new MasterDistributedLock(_provider.CreateLock(name));
        }
    }
}
