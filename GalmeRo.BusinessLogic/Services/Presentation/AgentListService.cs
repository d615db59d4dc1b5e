/*
 * Serves the agent list, detail, create, update and delete operations, combining agent rows with
 * host, access-group, agent-group and work-definition data. The list and stream paths both filter
 * and sort a custom agent query, then mark each row's host as connected when its last ping is
 * within 30 seconds of the provider's clock. Writes run inside database transactions, and each one
 * validates the referenced groups and host before changing any rows. The filter object is mutated
 * by the list and stream calls, so callers see its fast-filter state updated afterwards.
 */
using System.Runtime.CompilerServices;
using AutoMapper;
using Master.Common;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Models.Agent;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Exceptions;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.Agents;
using GalmeRo.BusinessLogic.Validators;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Services.Presentation
{
    public sealed class AgentListService : IAgentListService
    {
        /// <summary>
        /// Supplies every query and transaction used here, including the custom list queries and
        /// the plain entity queries.
        /// </summary>
        private readonly IMasterDatabaseFactory _databaseFactory;
        /// <summary>
        /// Used only by GetByIdAsync to load the agent that is then mapped to the edit model.
        /// </summary>
        private readonly IAgentsService _agentsService;
        private readonly ILogger<IAgentListService> _logger;
        private readonly IMapper _mapper;
        /// <summary>
        /// Supplies the current time both for the 30-second host connection check and for
        /// ModifiedOn on update.
        /// </summary>
        private readonly IDateTimeProvider _dateTimeProvider;


        public AgentListService(IMasterDatabaseFactory databaseFactory, IAgentsService agentsService,
            ILogger<AgentListService> logger, IMapper mapper, IDateTimeProvider dateTimeProvider)
        {
            _databaseFactory = databaseFactory;
            _agentsService = agentsService;
            _logger = logger;
            _mapper = mapper;
            _dateTimeProvider = dateTimeProvider;
        }

        /// <summary>
        /// Returns one page of agents together with the total count of rows that match the filter.
        /// </summary>
        public async Task<ListItemsResult<AgentListItem>> ListAsync(AgentListFilter filter,
            ListSortingModel[] sorters, int skip, int take)
        {
            return await _databaseFactory.RunCustomQueryAsync<AgentCustomQueryResultItem, ListItemsResult<AgentListItem>>(async queryProvider =>
            {
                var query = queryProvider.Query();
                // The custom filter text is applied only when the builder returns a non-empty
                // string; otherwise only the expression filter below narrows the query.
                string customFilterString = AgentListExpressionTextBuilder.GetCustomFilterString(filter);
                if (!string.IsNullOrEmpty(customFilterString))
                {
                    query = query.Where(customFilterString);
                }
                // This runs before ToExpression so that the expression is built from the
                // fast-filter state the update leaves behind.
                filter.UpdateAccessGroupFastFilterFromGlobalFilter();
                query = query.Where(filter.ToExpression());

                // Without explicit sorters the rows are ordered by Id, which keeps Skip and Take
                // paging stable between calls.
                if (sorters == null || sorters.Length == 0)
                {
                    query = query.OrderBy(x => x.Id);
                }
                else
                {
                    // Sorter field names go through MapSortingField, so "agent" sorts by Name and
                    // unknown names are passed on unchanged.
                    query = query.OrderBy(sorters.ToOrdering(MapSortingField));
                }

                // The count is taken before Skip and Take, so totalCount covers every filtered row
                // and not just the returned page.
                int totalCount = await query.CountAsync();

                var items = await query
                    .Skip(skip)
                    .Take(take).ToListAsync();

                // All connected-host rows are loaded once and then searched in memory for each
                // item on the page.
                var hosts = await _databaseFactory.QueryAsync<ConnectedHost>(async a => await a.ToListAsync());

                foreach (var item in items)
                {
                    if (item.HostId != null)
                    {
                        var isHostConnect = false;
                        // When no host row matches the item's HostId, the item stays marked as not
                        // connected.
                        var host = hosts.FirstOrDefault(f => f.HostId == item.HostId);
                        if (host is not null)
                        {
                            var hostLastPing = host.LastPing;
                            // A null LastPing becomes 0 ticks, so the difference equals the
                            // current time and is far beyond 30 seconds, and the host counts as
                            // not connected.
                            var lastPingValue = hostLastPing ?? default;
                            var now = new TimeSpan(_dateTimeProvider.Now.Ticks);
                            var lastPing = new TimeSpan(lastPingValue);
                            // Example: LastPing 20 seconds before Now gives a difference of 20
                            // seconds, which is within the limit; a ping from 31 seconds ago is
                            // not.
                            var diff = now - lastPing;

                            if (diff.TotalSeconds <= 30)
                            {
                                isHostConnect = true;
                            }
                        }

                        item.IsHostConnect = isHostConnect;
                    }
                    else
                    {
                        // Items without a host get an empty HostName, and their IsHostConnect
                        // value is left as loaded.
                        item.HostName = string.Empty;
                    }
                }

                var results = items.Select(x => new AgentListItem(x)).ToList();

                return new ListItemsResult<AgentListItem>(results, totalCount);
            });
        }

        /// <summary>
        /// Streams every matching agent without paging, applying the same connection check as
        /// ListAsync to each record as it arrives.
        /// </summary>
        public async IAsyncEnumerable<AgentListItem> StreamAsync(AgentListFilter filter,
            ListSortingModel[] sorters)
        {
            // The hosts are read once before streaming starts, so records streamed later are
            // compared against this same snapshot, although the time is read fresh for each
            // record.
            var hosts = await _databaseFactory.QueryAsync<ConnectedHost>(async query => await query.ToListAsync());
            // The enumerator is disposed by await using even when the consumer stops early, which
            // ends the underlying custom query.
            await using var enumerator = _databaseFactory.StreamCustomQueryAsync<AgentCustomQueryResultItem,
                AgentCustomQueryResultItem>(queryProvider => BuildQuery(filter, sorters, queryProvider)
                .AsAsyncEnumerable()).GetAsyncEnumerator();

            while (await enumerator.MoveNextAsync())
            {
                var record = enumerator.Current;

                if (record.HostId != null)
                {
                    var isHostConnect = false;
                    var host = hosts.FirstOrDefault(f => f.HostId == record.HostId);
                    if (host is not null)
                    {
                        var lastPingValue = host.LastPing ?? default;
                        var now = new TimeSpan(_dateTimeProvider.Now.Ticks);
                        var lastPing = new TimeSpan(lastPingValue);
                        var diff = now - lastPing;

                        if (diff.TotalSeconds <= 30)
                        {
                            isHostConnect = true;
                        }
                    }

                    record.IsHostConnect = isHostConnect;
                }
                else
                {
                    record.HostName = string.Empty;
                }
                
                yield return new AgentListItem(record);
            }
        }

        /// <summary>
        /// Returns null when the agent service finds no agent; otherwise it fills the mapped edit
        /// model with group ids, the access group and the dependent work definitions.
        /// </summary>
        public async Task<AgentModelEdit?> GetByIdAsync(long agentId, bool detailed = false)
        {
            var agent = await _agentsService.GetAgentByIdAsync(agentId, detailed);
            if (agent is null)
            {
                return null;
            }
            
            var editModel = _mapper.Map<AgentModelEdit>(agent);
            
            // Group membership is read through each group's Agents collection, so every group that
            // contains this agent contributes its Id.
            var agentGroupIds = await _databaseFactory.QueryAsync<AgentGroup, List<long>>(async query =>
                await query.Where(w => w.Agents.Any(a => a.Id == agentId)).Select(s => s.Id)
                    .ToListAsync());
            
            // FirstAsync throws when no facade row has this Id, so an agent that exists without a
            // facade makes this method fail rather than return null.
            editModel.AccessGroupId = (await _databaseFactory.QuerySingleAsync<AgentAdminFacade>(async query =>
                    await query.FirstAsync(f => f.Id == agentId)))
                .AccessGroupId;
            
            editModel.AgentGroupIds = agentGroupIds;
            var dependentWorkDefinitions = await ListAgentDependentWorkDefinitionsAsync(agentId);
            editModel.DependentWorkDefinitions = dependentWorkDefinitions;

            return editModel;
        }

        public async Task<Agent?> GetByKeyAsync(Guid agentKey)
        {
            return await _databaseFactory.QuerySingleAsync<Agent>(async query =>
                    await query.FirstOrDefaultAsync(x => x.Key == agentKey));
        }
        
        /// <summary>
        /// Checks that every referenced agent group and the optional host exist before opening the
        /// transaction, and throws RelatedEntityNotExistsException for the first one that is
        /// missing.
        /// </summary>
        public async Task<long?> CreateAsync(AgentModelNew model)
        {
            foreach (var agentGroupId in model.AgentGroupIds)
            {
                if (await _databaseFactory.GetByIdAsync<AgentGroup>(agentGroupId) == null)
                {
                    throw new RelatedEntityNotExistsException(agentGroupId, nameof(AgentGroup));
                }
            }
            
            if(model.HostId != null)
            {
                if (await _databaseFactory.GetByIdAsync<Host>(model.HostId.Value) == null)
                {
                    throw new RelatedEntityNotExistsException(model.HostId.Value, nameof(Host));
                }
            }
            
            var entry = await _databaseFactory.RunInTransactionAsync(async database =>
            {
                var agentToCreate = new Agent(model.Key)
                {
                    Detailed = new DetailedAgent
                    {
                        Description = model.Description,
                        WithCredential = model.WithCredential,
                        Login = model.Login,
                        Password = model.Password,
                        ScreenHeight = model.ScreenHeight,
                        ScreenWidth = model.ScreenWidth,
                        NotificationEmail = model.NotificationEmail,
                        NotificationStatuses = model.NotificationStatuses
                    },
                    Name = model.Name,
                    HostId = model.HostId
                };

                var agent = database.Insert(agentToCreate);

                // Saving here without committing gives the inserted agent its Id, which the facade
                // and link rows below need.
                await database.SaveChangesWithoutTransactionCommitAsync();

                // The facade carries the agent's access group and shares the agent's Id.
                var securityAgentFacade = new AgentAdminFacade()
                {
                    Id = agent.Id,
                    AccessGroupId = model.AccessGroupId
                };

                database.Insert(securityAgentFacade);

                // One link row is created for each entry in AgentGroupIds.
                var agentGroupAgents = model.AgentGroupIds.Select(s => new AgentGroupAgent
                {
                    AgentGroupId = s,
                    AgentId = agent.Id
                }).ToList();
                
                database.InsertRange(agentGroupAgents);
                
                // The agent, facade and link rows become visible together only at this commit.
                await database.CommitAsync();

                _logger.LogInformation("Agent successfully created. ID: {AgentId}", agent.Id);
                return agent.Id;
            });

            return entry;
        }

        /// <summary>
        /// Applies the edit model to the agent, its detail record, its facade and its group links
        /// in one transaction.
        /// </summary>
        public async Task<AgentUpdateResult> UpdateAsync(AgentModelEdit model)
        {
            return await _databaseFactory.RunInTransactionAsync(async database =>
            {
                // These existence checks run inside the transaction callback but query through the
                // factory rather than the transaction's database object.
                foreach (var agentGroupId in model.AgentGroupIds)
                {
                    if (await _databaseFactory.GetByIdAsync<AgentGroup>(agentGroupId) == null)
                    {
                        throw new RelatedEntityNotExistsException(agentGroupId, nameof(AgentGroup));
                    }
                }
                
                if(model.HostId != null)
                {
                    if (await _databaseFactory.GetByIdAsync<Host>(model.HostId.Value) == null)
                    {
                        throw new RelatedEntityNotExistsException(model.HostId.Value, nameof(Host));
                    }
                }
                
                // The Detailed record is included because its fields are overwritten below.
                var agent = await database.GetByIdOrThrowAsync<Agent>(model.Id, QueryInclude<Agent>.Define(x=>x.Include(p=>p.Detailed)));

                agent.HostId = model.HostId;
                agent.Name = model.Name;
                agent.Detailed.Description = model.Description;
                agent.Detailed.WithCredential = model.WithCredential;
                agent.Detailed.NotificationEmail = model.NotificationEmail;
                agent.Detailed.NotificationStatuses = model.NotificationStatuses;
                agent.Detailed.Login = model.Login;
                agent.Detailed.Password = model.Password;
                agent.Detailed.ScreenWidth = model.ScreenWidth;
                agent.Detailed.ScreenHeight = model.ScreenHeight;
                agent.ModifiedOn = _dateTimeProvider.Now;

                var securityAgentFacade = await database.GetByIdAsync<AgentAdminFacade>(agent.Id);

                securityAgentFacade.AccessGroupId = model.AccessGroupId;

                // The current links are loaded so that only the difference from the model's group
                // list is written.
                var sourceAgentGroupAgents = await database.FindAll<AgentGroupAgent>(f => f.AgentId == agent.Id).ToListAsync();

                // Example: existing links to groups 1 and 2 with a model list of 2 and 3 insert a
                // link for 3 here, and the step below removes the link for 1.
                var agentGroupAgentsToCreate = model.AgentGroupIds.Where(w => sourceAgentGroupAgents.Exists(a =>
                    a.AgentGroupId == w) == false).Select(s => new AgentGroupAgent
                    {
                        AgentGroupId = s,
                        AgentId = agent.Id
                    }).ToList();
                
                database.InsertRange(agentGroupAgentsToCreate);

                var agentGroupAgentsToDelete = sourceAgentGroupAgents.Where(w => model.AgentGroupIds.Contains(w.AgentGroupId) == false).ToList();
                
                // Links whose group is no longer listed in the model are removed, so after commit
                // the agent's links match AgentGroupIds.
                database.RemoveRange(agentGroupAgentsToDelete);

                await database.CommitAsync();

                _logger.LogInformation("Agent {agentId} successfully updated", agent.Id);

                return new AgentUpdateResult { Id = agent.Id };
            });
        }

        /// <summary>
        /// Throws when the agent does not exist, or AgentIsInUseException when the deletion
        /// validator reports an error.
        /// </summary>
        public async Task DeleteByIdAsync(long agentId)
        {
            await _databaseFactory.RunInTransactionAsync(async database =>
            {
                var agent = await database.GetByIdOrThrowAsync<Agent>(agentId);

                var deletionValidator = new AgentDeletionValidator();
                // With allErrors set, the validator collects every problem, and all of them are
                // reported through Error.
                deletionValidator.Validate(agent, allErrors: true);
                if (!deletionValidator.IsValid)
                {
                    throw new AgentIsInUseException(deletionValidator.Error);
                }

                // The name is rewritten in the same transaction as the Remove call, and both
                // changes are committed together.
                agent.Name = GetDeletedName(agent.Name, agent.Id, 100);

                database.Remove(agent);
                await database.CommitAsync();

                _logger.LogInformation("Agent {AgentId} successfully deleted", agent.Id);
            });
        }


        /// <summary>
        /// Loads every work-definition row into memory and then keeps those whose Agents list
        /// contains this agent.
        /// </summary>
        private async Task<List<AgentDependentWorkDefinitionModel>> ListAgentDependentWorkDefinitionsAsync(
            long agentId)
        {
            return await _databaseFactory.RunCustomQueryAsync<WorkDefinitionQueryResultItem, List<AgentDependentWorkDefinitionModel>>(async queryProvider =>
                (await queryProvider.Query().ToListAsync())
                .Where(x => x.Agents.Any(a => a.Id == agentId))
                .Select(x => new AgentDependentWorkDefinitionModel
                {
                    Id = x.Id,
                    Name = x.Name,
                    Description = x.Description,
                    ProjectName = x.ProjectName,
                    Status = x.Status.ToString(),
                    AccessGroupId = x.AccessGroupId,
                    AccessGroupName = x.AccessGroupName
                }).ToList());
        }

        /// <summary>
        /// This builds the same filter and ordering as ListAsync, including the call to
        /// UpdateAccessGroupFastFilterFromGlobalFilter.
        /// </summary>
        private IQueryable<AgentCustomQueryResultItem> BuildQuery(AgentListFilter filter, ListSortingModel[] sorters,
            ICustomDataQueryProvider<AgentCustomQueryResultItem> queryProvider)
        {
            var query = queryProvider.Query();
            string customFilterString = AgentListExpressionTextBuilder.GetCustomFilterString(filter);
            if (!string.IsNullOrEmpty(customFilterString))
            {
                query = query.Where(customFilterString);
            }

            filter.UpdateAccessGroupFastFilterFromGlobalFilter();
            query = query.Where(filter.ToExpression());

            if (sorters == null || sorters.Length == 0)
            {
                query = query.OrderBy(x => x.Id);
            }
            else
            {
                query = query.OrderBy(sorters.ToOrdering(MapSortingField));
            }

            return query;
        }

        /// <summary>
        /// Maps list column keys to result property names; "host" becomes "HostName", and a key
        /// such as "createdOn" is returned as it is.
        /// </summary>
        private string MapSortingField(string field)
        {
            // The dictionary is rebuilt on each call, and its lookups are case-sensitive.
            var mappings = new Dictionary<string, string>()
            {
                { "agent", nameof(AgentCustomQueryResultItem.Name) },
                { "host", nameof(AgentCustomQueryResultItem.HostName) },
                { "description", nameof(AgentCustomQueryResultItem.Description) }
            };
            return mappings.TryGetValue(field, out var mapping) ? mapping : field;
        }

        /// <summary>
        /// Builds "Deleted_{value}_{id}" and shortens only the original value when the result would
        /// be longer than maxLength.
        /// </summary>
        private static string GetDeletedName(string value, long id, int maxLength)
        {
            var deletedValue = $"Deleted_{value}_{id}";

            if (deletedValue.Length > maxLength)
            {
                // newLength is the length of the prefix, underscore and id digits, which is
                // everything except the original value.
                var newLength = deletedValue.Length - value.Length;
                // Example: id 42 and a 95-character value give 106 characters; newLength is 11,
                // the value is cut to 88 characters, and the result is 99 characters long, one
                // below maxLength.
                var newValue = value[..(maxLength - newLength - 1)];

                value = $"Deleted_{newValue}_{id}";
            }
            else
            {
                // Names that fit within maxLength are used unchanged with the prefix and id added.
                value = deletedValue;
            }

            return value;
        }
    }
}
