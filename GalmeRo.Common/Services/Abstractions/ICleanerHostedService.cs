/*
 * Runs the cleaner; the stopping token defaults to none.
 */
using System.Threading;
using System.Threading.Tasks;

namespace GalmeRo.Common.Services.Abstractions;

public interface ICleanerHostedService
{
    Task ExecuteAsync(CancellationToken stoppingToken = default);
}
