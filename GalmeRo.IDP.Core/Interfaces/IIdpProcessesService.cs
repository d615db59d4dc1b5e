/*
 * Contract for managing IDP processes. It creates, updates and deletes a process and builds the
 * list, queue detail and input models that views use. It also resolves a process id by name and
 * image options by template, fills a template select list, and sets a process status.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using GalmeRo.Common.Enums;
using GalmeRo.IDP.Core.SerializationTypes;
using GalmeRo.IDP.Core.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalmeRo.IDP.Core.Interfaces;

public interface IIdpProcessesService
{
    Task<string> CreateProcess(IdpProcessInputModel processInputModel);
    Task<string> UpdateProcess(IdpProcessInputModel processInputModel);
    Task DeleteProcess(long id);
    Task<List<IdpProcessViewModel>> BuildProcessesViewModel(List<long> groups = null);
    Task<List<IdpQueueItemViewModel>> BuildQueueItemDetailsViewModel(long processId);
    Task<IdpProcessInputModel> BuildProcessInputModel(long id);
    Task<ImageProcessingOptions> GetImageProcessingOptionsByTemplateId(long templateId);
    Task<long?> GetProcessIdByName(string processName);
    Task<SelectList> GetTemplatesSelectList();
    Task SetStatus(long processId, IdpProcessStatus newStatus);
}
