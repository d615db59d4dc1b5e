/*
 * Contract for a hosted background processor, with a name, a settable delay, and input, output and
 * current queue-item statuses. Its DoWork turns one queue item into a template result and can be
 * cancelled.
 */
using System.Threading;
using System.Threading.Tasks;
using GalmeRo.IDP.Core.Models.Entities;
using GalmeRo.Common.Enums;
using Microsoft.Extensions.Hosting;
using GalmeRo.IDP.Core.SerializationTypes;

namespace GalmeRo.IDP.Core.Interfaces
{
    public interface IIdpProcessorBase: IHostedService
    {
        string ProcessorName { get; set; }
        IdpQueueItemStatus InputProcessorStatus { get; set; }
        IdpQueueItemStatus OutputProcessorStatus { get; set; }

        IdpQueueItemStatus CurrentProcessorStatus { get; set; }

        int Delay { get; set; }

        Task<IdpTemplateResult> DoWork(IdpQueueItem queueItem, CancellationToken cancellationToken);
    }
}
