/*
 * Builds Redis-backed locks from the RedisConnection configuration value. The constructor connects
 * once and shares that connection's database with the provider. Each CreateLock call wraps a named
 * lock over that database.
 */
using Medallion.Threading;
using Medallion.Threading.Redis;
using Microsoft.Extensions.Configuration;
using GalmeRo.Infrastructure.MasterLockLib.Interfaces;
using StackExchange.Redis;

namespace GalmeRo.Infrastructure.MasterLockLib.Distributed
{
    public class RedisLockProvider : IMasterLockProvider
    {
        private readonly IDistributedLockProvider _provider;
        private readonly IConnectionMultiplexer _redisConnection;

        public RedisLockProvider(IConfiguration configuration)
        {
            _redisConnection = ConnectionMultiplexer.Connect(configuration["RedisConnection"]);
            _provider = new RedisDistributedSynchronizationProvider(_redisConnection.GetDatabase());
        }

        public IMasterLock CreateLock(string name)
        {
            return new MasterDistributedLock(_provider.CreateLock(name));
        }

        /// <summary>
        /// The connection lives as long as this provider and is disposed only when the finalizer
        /// runs.
        /// </summary>
        ~RedisLockProvider()
        {
            _redisConnection?.Dispose();
        }
    }
}
