/*
 * Lists, streams, reads, creates, updates and deletes RPA parameter records, along with their
 * per-agent values, through the master database factory. Listing and streaming share BuildQuery
 * for filtering and ordering. Both empty the value of credential-typed records before building
 * list items. Create and update run inside a transaction and pass every value through
 * PrepareParameterValueAsync, which encrypts standard credentials, and serializes auth credentials
 * before encrypting them, keeping the stored password when an edit sends none. Delete first looks
 * for work definitions and workflow schemas that reference the parameter, and throws
 * ReferencesFoundException when any are found.
 */
using System.Text.Json;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Models.RpaParameters;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Exceptions;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.Data;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.ViewModels.Lists;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Core.Data.Models;

namespace GalmeRo.BusinessLogic.Services.Presentation;

/// <summary>
/// RPA Parameter List service
/// </summary>
public class ParameterListService : IRpaParameterListService
{
    private readonly IMasterDatabaseFactory _db;
    private readonly IMapper _mapper;
    private readonly IEncryptionService _encryptionService;
    private readonly IWorkService _workService;

    public ParameterListService(IMasterDatabaseFactory db, IMapper mapper, IEncryptionService encryptionService,
        IWorkService workService)
    {
        _db = db;
        _mapper = mapper;
        _encryptionService = encryptionService;
        _workService = workService;
    }

    /// <summary>
    /// List all RPA parameters
    /// </summary>
    /// <param name="filter">The filter.</param>
    /// <param name="sorters"></param>
    /// <param name="skip">Number of records to skip</param>
    /// <param name="take">Maximum records to return</param>
    /// <returns>A list of RPA parameters</returns>
    public async Task<ListItemsResult<RpaParameterListItem>> ListAsync(
        RpaParameterListFilter filter,
        ListSortingModel[] sorters,
        int skip,
        int take)
    {
        // The page is read first, then CountAsync runs on the same filtered, ordered query without
        // Skip/Take, so c is the total number of matches rather than the page size. For example,
        // 45 matches with skip 40 and take 10 give 5 items and a count of 45.
        return await _db.QueryAsync<RpaParameter, ListItemsResult<RpaParameterListItem>>(async query =>
        {
            query = BuildQuery(filter, sorters, query);

            var records = await query
                .Skip(skip)
                .Take(take)
                .ToListAsync();

            var c = await query.CountAsync();

            // hidden data
            records.Where(x => x.Type is DataType.StandardCredential or DataType.AuthCredential)
                .ToList()
                .ForEach(x => x.Value = string.Empty);

            // Credential values were emptied on the loaded entities just above, so each list item
            // is built from an empty Value for those types.
            var items = records.Select(x => new RpaParameterListItem(x)).ToList();

            return new ListItemsResult<RpaParameterListItem>(items, c);
        });
    }

    /// <summary>
    /// Stream all RPA parameters
    /// </summary>
    /// <param name="filter">The filter.</param>
    /// <param name="sorters"></param>
    /// <returns>A stream of RPA parameters</returns>
    public async IAsyncEnumerable<RpaParameterListItem> StreamAsync(
        RpaParameterListFilter filter,
        ListSortingModel[] sorters)
    {
        // Unlike ListAsync, there is no paging or count. Records are yielded one at a time as the
        // query returns them, with the same filter and ordering as the list.
        var dataStream = _db.StreamQueryAsync<RpaParameter, RpaParameter>(query =>
            BuildQuery(filter, sorters, query)
                .AsAsyncEnumerable());

        await foreach (var record in dataStream)
        {
            // hidden data
            if (record.Type is DataType.StandardCredential or DataType.AuthCredential)
            {
                record.Value = string.Empty;
            }

            yield return new RpaParameterListItem(record);
        }
    }

    /// <summary>
    /// Applies the filter in two stages: first an optional string predicate from the custom filter
    /// text builder, then the filter's own expression. It then adds an ordering.
    /// </summary>
    private IQueryable<RpaParameter> BuildQuery(
        RpaParameterListFilter filter,
        ListSortingModel[] sorters,
        IQueryable<RpaParameter> query)
    {
        var customFilterString = RpaParameterListExpressionTextBuilder.GetCustomFilterString(filter);

        if (!String.IsNullOrEmpty(customFilterString))
        {
            query = query.Where(customFilterString);
        }

        // This is called on the caller's filter object before ToExpression, so any change it makes
        // to the filter is also visible to the caller after the query is built.
        filter.UpdateAccessGroupFastFilterFromGlobalFilter();
        query = query.Where(filter.ToExpression());

        if (sorters is null || sorters.Length==0)
        {
            // Ordering by Id when no sorters are given keeps the row order stable, so Skip/Take in
            // ListAsync returns consistent pages.
            query = query.OrderBy(x => x.Id);
        }
        else
        {
            // Client field names are translated by MapSortingField before the ordering is built.
            query = query.OrderBy(sorters.ToOrdering(MapSortingField));
        }

        return query;
    }

    /// <summary>
    /// Get a particular RPA parameter
    /// </summary>
    /// <param name="id">The RPA parameter identifier.</param>
    /// <returns>The RPA parameter detail</returns>
    public async Task<RpaParameterModelEdit> GetByIdAsync(long id)
    {
        var record = await _db.GetByIdOrThrowAsync<RpaParameter>(id);
        // Unlike the list methods, no credential value is cleared here; the record goes to the
        // mapper as stored.
        return _mapper.Map<RpaParameterModelEdit>(record);
    }

    /// <summary>
    /// Returns all Parameter keys
    /// </summary>
    /// <returns></returns>
    public async Task<string[]> GetAllKeysAsync()
    {
        // Returns the key of every parameter, with no filter or paging applied here.
        return await _db.QueryAsync<RpaParameter,string[]>(data => data.Select(x=>x.Key).ToArrayAsync());
    }

    /// <summary>
    /// Create a new RPA parameter
    /// </summary>
    /// <param name="model">The RPA parameter properties.</param>
    /// <returns>The identifier of new created record</returns>
    public async Task<long> CreateAsync(RpaParameterModelCreate model)
    {
        return await _db.RunInTransactionAsync(async db =>
        {
            // A new record has no stored value, and parameterTypeChanged is true, so for
            // AuthCredential the login and password come only from the model.
            var encryptedValue = await PrepareParameterValueAsync(
                currentValue: null,
                incomingValue: model.ToParameterValue(),
                dataType: model.Type,
                parameterTypeChanged: true);

            var parameter = new RpaParameter
            {
                Key = model.Key,
                Type = model.Type,
                Description = model.Description,
                AccessGroupId = model.AccessGroupId,
                Value = encryptedValue
            };

            foreach (var agentParameter in model.AgentParameterList)
            {
                // Agent values are prepared with the parameter's type, model.Type, so they are
                // encrypted or serialized the same way as the main value.
                var encryptedAgentValue = await PrepareParameterValueAsync(
                    currentValue: null,
                    incomingValue: agentParameter.ToParameterValue(),
                    dataType: model.Type,
                    parameterTypeChanged: true);

                parameter.AgentParameter.Add(new AgentParameter()
                {
                    AgentId = agentParameter.AgentId,
                    ParameterId = agentParameter.ParameterId,
                    Value = encryptedAgentValue
                });
            }

            var createdParameter = db.Insert(parameter);

            try
            {
                await db.CommitAsync();
            }
            catch (Exception e)
            {
                // The key is attached to the exception before rethrowing, so whoever handles a
                // failed commit can tell which key was involved. The bare throw keeps the original
                // stack trace.
                e.Data["Key"] = model.Key;
                throw;
            }

            return createdParameter.Id;
        });
    }

    /// <summary>
    /// Update a RPA parameter
    /// </summary>
    /// <param name="model">The RPA parameter properties.</param>
    public async Task UpdateAsync(RpaParameterModelEdit model)
    {
        await _db.RunInTransactionAsync(async db =>
        {
            var parameter = await db.GetByIdOrThrowAsync<RpaParameter>(model.Id);

            // This must be computed before parameter.Type is overwritten below; after that
            // assignment the comparison would always be false.
            var parameterTypeChanged = model.Type != parameter.Type;

            parameter.Key = model.Key;
            parameter.Description = model.Description;
            parameter.Type = model.Type;
            parameter.AccessGroupId = model.AccessGroupId;

            // When the type is unchanged, the stored encrypted value is passed in, so an
            // AuthCredential edit with an empty password keeps the stored one. When the type
            // changed, the stored value is ignored.
            var encryptedValue = await PrepareParameterValueAsync(
                currentValue: parameter.Value,
                incomingValue: model.ToParameterValue(),
                dataType: model.Type,
                parameterTypeChanged: parameterTypeChanged);

            parameter.Value = encryptedValue;

            // Remove agents from list that are not in model list anymore
            parameter.AgentParameter.RemoveAll(x =>
                !model.AgentParameterList.Exists(y => y.AgentId == x.AgentId));

            // Insert or Update agents in list
            foreach (var agentParameterModel in model.AgentParameterList.Where(x => !String.IsNullOrEmpty(x.Value)))
            {
                // Model entries with an empty Value are skipped by the loop filter. Since
                // RemoveAll only drops agents missing from the model list, such an agent keeps its
                // stored value untouched.
                var agentParameter = parameter.AgentParameter.Find(x => x.AgentId == agentParameterModel.AgentId);

                if (agentParameter is not null)
                {
                    // Update an existing agent value
                    var encryptedAgentValue = await PrepareParameterValueAsync(
                        currentValue: agentParameter.Value,
                        incomingValue: agentParameterModel.ToParameterValue(),
                        dataType: model.Type,
                        parameterTypeChanged: parameterTypeChanged);

                    agentParameter.Value = encryptedAgentValue;

                    continue;
                }

                // Insert a new agent value
                var parameterList = parameter.AgentParameter;

                var newAgentParameter = new AgentParameter()
                {
                    AgentId = agentParameterModel.AgentId,
                };

                // A new agent entry has no stored value, so an empty current value is passed.
                // ParameterId is not set here; the entry is attached through the parameter's
                // AgentParameter collection.
                var newEncryptedAgentValue = await PrepareParameterValueAsync(
                    currentValue: String.Empty,
                    incomingValue: agentParameterModel.ToParameterValue(),
                    dataType: model.Type,
                    parameterTypeChanged: parameterTypeChanged);

                newAgentParameter.Value = newEncryptedAgentValue;
                parameterList.Add(newAgentParameter);
            }

            db.Update(parameter);

            try
            {
                await db.CommitAsync();
            }
            catch (Exception e)
            {
                e.Data["Key"] = model.Key;
                throw;
            }
        });
    }

    /// <summary>
    /// Delete a RPA parameter
    /// </summary>
    /// <param name="id">The RPA parameter identifier</param>
    public async Task DeleteAsync(long id)
    {
        // Dependency checks run before and outside the delete transaction. Works are checked
        // first, so when both works and processes reference the parameter, only the works are
        // reported.
        var list = await ListDependentWorksAsync(id);

        if (list.Count > 0)
        {
            // ListDependentWorksAsync already keeps one entry per work definition, so the keys
            // here are unique.
            throw new ReferencesFoundException(ReferenceType.RPAParameter, list.ToDictionary(k => k.WorkDefinitionId,
                v => v.Name));
        }

        var processes = await ListDependentProcessesAsync(id);

        if (processes.Count > 0)
        {
            throw new ReferencesFoundException(ReferenceType.Process, processes);
        }

        await _db.RunInTransactionAsync(async db =>
        {
            var entityToDelete = await db.GetByIdOrThrowAsync<RpaParameter>(id);

            db.Remove(entityToDelete);

            await db.CommitAsync();
        });
    }
    
    /// <summary>
    /// Loads the references from work definitions to this parameter, including each definition's
    /// access group and project. It keeps one reference per work definition and asks the work
    /// service for each definition's current status.
    /// </summary>
    public async Task<List<DependentWork>> ListDependentWorksAsync(long parameterId)
    {
        var paramsList = await _db.QueryAsync<WorkDefinitionParameter, List<WorkDefinitionParameter>>(parameters =>
            parameters
                .Where(x => x.RpaParameterId == parameterId)
                .ToListAsync(), QueryInclude<WorkDefinitionParameter>.Define(d => d
            .Include(x => x.WorkDefinition)
            .ThenInclude(x => x.AccessGroup)
            .Include(x => x.WorkDefinition)
            .ThenInclude(x => x.Project)));

        paramsList = paramsList.DistinctBy(x => x.WorkDefinitionId).ToList();

        // The status lookups run concurrently via Task.WhenAll. Because paramsList is already
        // distinct, the ids used as dictionary keys below are unique.
        var workItemStatusList = await Task.WhenAll(paramsList.Select(async p =>
        {
            var workDefinitionId = p.WorkDefinition.Id;
            var workItemStatus = await _workService.GetActualWorkItemStatusAsync(p.WorkDefinition);

            return new KeyValuePair<long, WorkStatus>(workDefinitionId, workItemStatus);
        }));

        var statusDictionary = workItemStatusList.ToDictionary(p => p.Key,
            p => p.Value);
        
        // AccessGroup is read with a null check, so a work definition without an access group gets
        // a null AccessGroupName, while Project is dereferenced directly.
        var list = paramsList.Select(x => new DependentWork
        {
            WorkDefinitionId = x.WorkDefinitionId,
            Name = x.WorkDefinition.Name,
            Description = x.WorkDefinition.Description,
            AccessGroupName = x.WorkDefinition.AccessGroup?.Name,
            ProjectName = x.WorkDefinition.Project.Name,
            Status = statusDictionary[x.WorkDefinition.Id].ToString()
        }).ToList();

        return list;
    }

    public async Task<Dictionary<long, string>> ListDependentProcessesAsync(long parameterId)
    {
        // Only references whose source type is RpaParameter are matched, so an equal
        // ParameterSourceId under another source type is not counted.
        var paramsList = await _db.QueryAsync<WorkflowParameterSourceReference, List<WorkflowParameterSourceReference>>(parameters =>
                parameters
                    .Where(x => x.ParameterSourceId == parameterId && x.ParameterSourceType == ParameterSourceTypes.RpaParameter)
                    .ToListAsync(), QueryInclude<WorkflowParameterSourceReference>.Define(d => d
                .Include(x => x.WorkflowSchema)));

        // A schema that references the parameter more than once is listed once.
        return paramsList.DistinctBy(k => k.WorkflowSchemaId)
            .ToDictionary(k => k.WorkflowSchemaId, v => v.WorkflowSchema.Name);
    }

    /// <summary>
    /// Returns the string to store for a value of the given type. StandardCredential encrypts the
    /// plain value, and AuthCredential stores an encrypted serialized login/password pair. Any
    /// other type stores the plain value unchanged. A null plain value becomes an empty string. The
    /// current value is only used for AuthCredential, and is dropped when the type changed.
    /// </summary>
    private async Task<string> PrepareParameterValueAsync(
        string? currentValue,
        ParameterValue incomingValue,
        DataType dataType,
        bool parameterTypeChanged)
    {
        var foundValue = dataType switch
        {
            DataType.StandardCredential => await _encryptionService.EncryptValue(incomingValue.Value ?? string.Empty),
            DataType.AuthCredential => await GetUpdatedAuthCredentialAsync(parameterTypeChanged
                ? String.Empty
                : currentValue, incomingValue),
            _ => incomingValue.Value ?? String.Empty,
        };

        return foundValue;
    }

    private async Task<string> GetUpdatedAuthCredentialAsync(string? encryptedCurrentValue, ParameterValue newValue)
    {
        // The login always comes from the new value. The old password is kept only when a stored
        // value exists and the new password is empty. For example, stored login a with password p,
        // plus incoming login b with an empty password, gives login b with password p.
        var newAuthCredential = new AuthCredentialModel(newValue.AuthLogin, newValue.AuthPassword);

        if (!String.IsNullOrEmpty(encryptedCurrentValue) &&
            String.IsNullOrEmpty(newAuthCredential.Password))
        {
            var decryptedCurrentValue = await _encryptionService.DecryptValue(encryptedCurrentValue);
            var currentValue = GetAuthCredentialModel(decryptedCurrentValue);
            newAuthCredential.Password = currentValue.Password;
        }

        // Serialized with default options, matching the default deserialization in
        // GetAuthCredentialModel, so the stored value reads back with the same property names.
        var credentialStr = JsonSerializer.Serialize(newAuthCredential);

        var newEncryptedValue = await _encryptionService.EncryptValue(credentialStr);
        
        return newEncryptedValue;
    }

    /// <summary>
    /// An empty string, or JSON that deserializes to null, gives a blank model instead of null, so
    /// callers can read Password without a null check.
    /// </summary>
    private static AuthCredentialModel GetAuthCredentialModel(string authCredentialString)
    {
        AuthCredentialModel? authCredentialModel = null;

        if (!String.IsNullOrEmpty(authCredentialString))
        {
            authCredentialModel = JsonSerializer.Deserialize<AuthCredentialModel>(authCredentialString);
        }

        authCredentialModel ??= new AuthCredentialModel();

        return authCredentialModel;
    }


    /// <summary>
    /// Maps client field names to entity property paths, where accessGroup sorts by the related
    /// group's name. A name that is not in the map, or is empty, is returned unchanged and reaches
    /// the ordering builder as given. The map is rebuilt on each call.
    /// </summary>
    private string MapSortingField(string field)
    {
        Dictionary<string, string> mapping = new()
        {
            { "id", "Id" },
            { "key", "Key" },
            { "description", "Description" },
            { "type", "Type" },
            { "value", "Value" },
            { "accessGroup", "AccessGroup.Name" }
        };

        if (!string.IsNullOrEmpty(field) && mapping.TryGetValue(field, out var mapped))
        {
            return mapped;
        }

        return field;
    }
}
