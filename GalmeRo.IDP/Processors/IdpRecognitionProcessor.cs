/*
 * Recognition stage of the queue: it fetches the queued file's bytes from storage and applies the
 * template of the item's process to them. Its statuses name the step from Added through Started to
 * Processed.
 */
using GalmeRo.Common.Enums;
using GalmeRo.IDP.Core.Interfaces;
using GalmeRo.IDP.Core.Models.Entities;
using GalmeRo.IDP.Core.SerializationTypes;

namespace GalmeRo.IDP.Processors
{
    public class IdpRecognitionProcessor : IdpProcessorBase
    {
        private readonly IIdpTemplatesService _idpTemplatesService;

        private readonly IIdpStorageService _idpStorageService;
        public IdpRecognitionProcessor(IIdpTemplatesService idpTemplatesService, IIdpStorageService idpStorageService, IIdpQueueService idpQueueService) : base(idpQueueService)
        {
            _idpTemplatesService = idpTemplatesService;
            _idpStorageService = idpStorageService;
            ProcessorName = "Recognition";
            InputProcessorStatus = IdpQueueItemStatus.Added;
            CurrentProcessorStatus = IdpQueueItemStatus.Started;
            OutputProcessorStatus = IdpQueueItemStatus.Processed;
        }

        public override async Task<IdpTemplateResult> DoWork(IdpQueueItem queueItem, CancellationToken cancellationToken)
        {
            // Needs queueItem.Process and queueItem.File to be loaded. A null there throws, and
            // the base loop then marks the item StartingError.
            var bytes = await _idpStorageService.GetFileByIdAsync(queueItem.FileId);
            return await _idpTemplatesService.ApplyTemplate(queueItem.Process.TemplateId, queueItem.File.FileExtension, bytes);
        }
    }
}
