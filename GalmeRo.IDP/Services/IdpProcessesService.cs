using AutoMapper;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Idp.Entities;
using GalmeRo.IDP.Core.Interfaces;
using GalmeRo.IDP.Core.Models.Entities;
using GalmeRo.IDP.Core.SerializationTypes;
using GalmeRo.IDP.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace GalmeRo.IDP.Services
{
    /// <summary>
    /// Service for IDP processes manipulation
    /// </summary>
    /// <param name="databaseFactory">Service for gateway access to database with capabilities for data obtaining and manipulating</param>
    public class IdpProcessesService(IMasterDatabaseFactory databaseFactory, IMapper mapper) : IIdpProcessesService
    {
        private readonly IMapper _mapper = mapper;
        private readonly IMasterDatabaseFactory _databaseFactory = databaseFactory;

        /// <summary>
        /// Gets all IDP processes list with details
        /// </summary>
        /// <param name="accessGroups">User's access group list</param>
        /// <returns>List of models for displaying details of all IDP processes</returns>
        public async Task<List<IdpProcessViewModel>> BuildProcessesViewModel(List<long> accessGroups = null)
        {
            return await _databaseFactory.RunCustomQueryAsync<IdpProcessCustomQueryResultItem, List<IdpProcessViewModel>>(
                async queryProvider =>
                {
                    // With no access groups given, only processes without an access group are
                    // returned. With groups given, ungrouped processes are returned along with
                    // those whose group is in the list. For example, groups [3] return processes
                    // with AccessGroupId null or 3, but not 5.
                    var processesQuery = queryProvider.Query()
                        .Where(p => (accessGroups == null || accessGroups.Count == 0) && p.AccessGroupId == null ||
                                     accessGroups != null && accessGroups.Count != 0 && (p.AccessGroupId == null || accessGroups.Contains((long)p.AccessGroupId)));
                    var processes = await processesQuery.ToListAsync();

                    return _mapper.Map<List<IdpProcessViewModel>>(processes);
                });
        }

        /// <summary>
        /// Creates new IDP process
        /// </summary>
        /// <param name="processInputModel">Model with process data</param>
        /// <returns>Error key, or an empty string on success</returns>
        public async Task<string> CreateProcess(IdpProcessInputModel processInputModel)
        {
            // The name check runs before the transaction starts, so a duplicate returns the error
            // key and nothing is written.
            if (await IsDuplicateNamesAsync(processInputModel))
            {
                return "IdpProcessWithTheSameNameAlreadyExistsError";
            }

            return await _databaseFactory.RunInTransactionAsync(
                async (db) =>
                {
                    var process = _mapper.Map<IdpProcess>(processInputModel);
                    // A new Guid is assigned here for every created process, whatever the input
                    // model carries.
                    process.Guid = Guid.NewGuid();
                    db.Insert<IdpProcess>(process);
                    await db.CommitAsync();
                    return string.Empty;
                });
        }

        /// <summary>
        /// Dictionary entries bind as Key (template Id) for each option's value and Value (template
        /// Name) for its text.
        /// </summary>
        public async Task<SelectList> GetTemplatesSelectList()
        {
            return new SelectList(
                await _databaseFactory.QueryAsync<IdpTemplate, Dictionary<long, string>>(
                    async (queryProvider) => await queryProvider.ToDictionaryAsync(p => p.Id, p => p.Name)
                    ),
                "Key",
                "Value"
                );
        }

        /// <summary>
        /// Only the first sample found for the template is read. Returns null when there is no
        /// sample or when its settings string is null or empty.
        /// </summary>
        public async Task<ImageProcessingOptions> GetImageProcessingOptionsByTemplateId(long templateId)
        {
            ImageProcessingOptions options = null;
            IdpTemplateSample sample = await _databaseFactory.QuerySingleAsync<IdpTemplateSample>(
                async (query) => await query.FirstOrDefaultAsync(x => x.TemplateId == templateId)
                );

            if (sample != null && !string.IsNullOrEmpty(sample.ImageProcessingString))
            {
                // Throws JsonException if the stored string is not valid JSON for
                // ImageProcessingOptions.
                options = JsonSerializer.Deserialize<ImageProcessingOptions>(sample.ImageProcessingString);
            }

            return options;
        }

        /// <summary>
        /// Returns null when no process has exactly this name. The match here is the database
        /// comparison, unlike the lower-cased check used for duplicates.
        /// </summary>
        public async Task<long?> GetProcessIdByName(string processName)
        {
            // A null or empty name is rejected before any query runs.
            if (string.IsNullOrEmpty(processName))
                throw new ArgumentException("IDP process name is required");

            IdpProcess process = await _databaseFactory.QuerySingleAsync<IdpProcess>(processes => processes.FirstOrDefaultAsync(process => process.Name == processName));
            return process?.Id;
        }

        /// <summary>
        /// Gets IDP process data by id
        /// </summary>
        /// <param name="id">IDP process id</param>
        /// <returns>Process data as <see cref="IdpProcessInputModel"/></returns>
        /// <exception cref="VersionNotFoundException"></exception>
        public async Task<IdpProcessInputModel> BuildProcessInputModel(long id)
        {
            var process = await GetIdpProcessByIdAsync(id);
            return _mapper.Map<IdpProcessInputModel>(process);
        }

        /// <summary>
        /// Tries to find IDP process name duplicates
        /// </summary>
        /// <param name="model">IDP process view model</param>
        /// <returns>TRUE if there are duplicates otherwise - FALSE</returns>
        private async Task<bool> IsDuplicateNamesAsync(IdpProcessInputModel model)
        {
            // The comparison ignores case, so "Invoice" and "invoice" count as duplicates. A
            // record with the same Id as the model is excluded, so an update can keep its own
            // name. On create, only a record whose Id equals the model's Id is skipped.
            return await _databaseFactory.HasAnyAsync<IdpProcess>(process => string.Equals(model.Name.ToLower(), process.Name.ToLower()) && model.Id != process.Id);
        }

        /// <summary>
        /// Gets IDP process data by id
        /// </summary>
        /// <param name="id">IDP process id</param>
        /// <returns>Process data with <see cref="IdpProcess"/> type</returns>
        /// <exception cref="VersionNotFoundException"></exception>
        private async Task<IdpProcess> GetIdpProcessByIdAsync(long id)
        {
            // A missing process is reported as VersionNotFoundException, so callers of
            // BuildProcessInputModel receive this exception type for an unknown id.
            return await _databaseFactory.GetByIdAsync<IdpProcess>(id) ?? throw new VersionNotFoundException();
        }

        /// <summary>
        /// Updates data for the IDP-process.
        /// </summary>
        /// <param name="processInputModel">Updated model with process data</param>
        /// <returns>Error key, or an empty string on success</returns>
        public async Task<string> UpdateProcess(IdpProcessInputModel processInputModel)
        {
            if (await IsDuplicateNamesAsync(processInputModel))
            {
                return "IdpProcessWithTheSameNameAlreadyExistsError";
            }

            // The process is loaded inside the transaction, so the mapping and the update happen
            // in the same unit of work.
            return await _databaseFactory.RunInTransactionAsync(
                async (db) =>
                {
                    var originalProcess = await db.GetByIdAsync<IdpProcess>(processInputModel.Id);
                    // When no process has this id, this error key is returned and nothing is
                    // committed.
                    if (originalProcess is null)
                    {
                        return "IdpProcessWithTheSameIdAlreadyExistsError";
                    }

                    // Maps onto the loaded entity, so properties not covered by the mapping keep
                    // their stored values.
                    _mapper.Map(processInputModel, originalProcess);
                    db.Update(originalProcess);
                    await db.CommitAsync();
                    return string.Empty;
                });
        }

        /// <summary>
        /// Removes IDP process with id
        /// </summary>
        /// <param name="id">IDP process Id</param>
        public async Task DeleteProcess(long id)
        {
            await _databaseFactory.RunInTransactionAsync(
                async (db) =>
                {
                    var process = await db.GetByIdAsync<IdpProcess>(id);
                    // Deleting an id that does not exist does nothing and does not throw.
                    if (process is null)
                    {
                        return;
                    }

                    db.Remove(process);
                    await db.CommitAsync();
                });
        }


        /// <summary>
        /// Gets IDP process queue items list of models with queue detail data
        /// </summary>
        /// <param name="processId">IDP process Id</param>
        /// <returns>List of <see cref="IdpQueueItemViewModel"/> for displaying details of all IDP queue items</returns>
        public async Task<List<IdpQueueItemViewModel>> BuildQueueItemDetailsViewModel(long processId)
        {
            return await _databaseFactory.RunCustomQueryAsync<IdpQueueCustomQueryResultItem, List<IdpQueueItemViewModel>>(
           async queryProvider =>
           {
               // Loads every queue item of the process into memory before mapping. An unknown
               // process id yields an empty list.
               var queueItems = (await queryProvider.Query()
                                                 .Where(queueItem => queueItem.ProcessId == processId)
                                                 .ToListAsync());


               return _mapper.Map<List<IdpQueueItemViewModel>>(queueItems);
           });
        }

        public async Task SetStatus(long processId, IdpProcessStatus newStatus)
        {
            await _databaseFactory.RunInTransactionAsync(async (db) =>
            {
                var process = await db.GetByIdAsync<IdpProcess>(processId);
                // The process is loaded and the status is set in one transaction, so only this
                // change is committed.
                process.Status = newStatus;
                db.Update(process);
                await db.CommitAsync();
            });
        }
    }
}
