/*
 * Runs a background polling loop as a hosted service: it asks the queue service for an item,
 * passes it to the subclass's DoWork, stores the returned result and moves the item to
 * OutputProcessorStatus. Failed reads and empty queues wait Delay milliseconds before the next
 * poll. A failure in DoWork, UpdateResult or SetStatus marks the item StartingError instead.
 * StopAsync only clears a flag, which the loop checks before each poll.
 */
using Microsoft.Extensions.Hosting;
using GalmeRo.Common.Enums;
using GalmeRo.IDP.Core.Interfaces;
using GalmeRo.IDP.Core.Models.Entities;
using GalmeRo.IDP.Core.SerializationTypes;
using System.Diagnostics;


namespace GalmeRo.IDP.Processors
{
    public abstract class IdpProcessorBase : IIdpProcessorBase, IHostedService
    {

        public string ProcessorName { get; set; } = "Default";

        /// <summary>
        /// Pause between polls in milliseconds, as passed to Task.Delay; 30000 is 30 seconds.
        /// </summary>
        public int Delay { get; set; } = 30000;
        public IdpQueueItemStatus InputProcessorStatus { get; set; }
        public IdpQueueItemStatus OutputProcessorStatus { get; set; }

        public IdpQueueItemStatus CurrentProcessorStatus { get; set; }
        private bool IsStarted { get; set; }
        private readonly IIdpQueueService _idpQueueService;

        private protected IdpProcessorBase(IIdpQueueService idpQueueService)
        {
            _idpQueueService = idpQueueService;
        }


        public Task StartAsync(CancellationToken cancellationToken)
        {
            Trace.WriteLine($"{DateTime.Now} IDP {ProcessorName} Processor is running.");
            
            IsStarted = true;

            // StartNew with an async lambda returns a task that completes once the lambda reaches
            // its first await, so the loop keeps running after StartAsync returns.
            return Task.Factory.StartNew(async () =>
            {
               
                while (IsStarted && !cancellationToken.IsCancellationRequested)
                {
                    IdpQueueItem? queueItem;
                    try
                    {
                        queueItem = await _idpQueueService.GetItem(IdpQueueItemStatus.Added, IdpQueueItemStatus.Started, cancellationToken);
                    }
                    catch (Exception) when (!cancellationToken.IsCancellationRequested)
                    {
                        // Read failures are retried after Delay. Once cancellation is requested,
                        // the filter lets the exception escape and the loop ends.
                        Trace.WriteLine($"{DateTime.Now}  {ProcessorName} processor queue read Error");
                        await Task.Delay(Delay, cancellationToken);
                        continue;
                    }
                    if (queueItem == null)
                    {
 
                        // An empty queue waits Delay before polling again. If the token is
                        // cancelled during the wait, Task.Delay throws and the loop ends.
                        await Task.Delay(Delay, cancellationToken);
                        continue;
                    }
                    try
                    {
                        Trace.WriteLine($"{DateTime.Now}  {ProcessorName} {queueItem.Id} started");
        
                        var result = await DoWork(queueItem, cancellationToken);

                        await _idpQueueService.UpdateResult(queueItem.Id, result);
                        // The status moves only after the result is stored. If UpdateResult
                        // throws, the item is marked StartingError rather than advanced.
                        await _idpQueueService.SetStatus(queueItem.Id, OutputProcessorStatus);
                        Trace.WriteLine($"{DateTime.Now}  {ProcessorName} {queueItem.Id}");
                    }
                    catch
                    {
                        Trace.WriteLine($"{DateTime.Now}  {ProcessorName} processor {queueItem.Id} Error");
                        try
                        {
                            // Marking the error can itself fail; that failure is only traced, so
                            // the loop keeps polling.
                            await _idpQueueService.SetStatus(queueItem.Id, IdpQueueItemStatus.StartingError);
                        }
                        catch
                        {
                            Trace.WriteLine($"{DateTime.Now}  {ProcessorName} processor {queueItem.Id} status Error");
                        }
                    }
                }

            }, cancellationToken);
        }


        public Task StopAsync(CancellationToken stoppingToken)
        {
            // Does not wait for the loop: an item in progress or a pending Delay finishes before
            // the cleared flag is seen.
            IsStarted = false;
            Trace.WriteLine($"{DateTime.Now} IDP {ProcessorName} Processor is stopping.");
            return Task.CompletedTask;
        }



        public abstract Task<IdpTemplateResult> DoWork(IdpQueueItem queueItem, CancellationToken cancellationToken);
    }
}
