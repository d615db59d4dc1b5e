/*
 * Runs one subscription's action for one logged event and reports an EventHandlerResult.
 */
using System.Threading;
using System.Threading.Tasks;
using GalmeRo.EventHandling.Abstractions.Models;

namespace GalmeRo.EventHandling.Abstractions.Services;


public interface IEventHandler
{
    Task<EventHandlerResult> HandleAsync(EventLogModelEdit eventLog, EventSubscriptionModelEdit subscription, CancellationToken cancellationToken = default);
}
