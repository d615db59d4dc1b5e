/*
 * Lists, streams and loads agent facades for presentation. ListAsync and StreamAsync run the same
 * query from BuildQuery, which applies the custom text filter, then the filter's expression, then
 * sorting. Both load every ConnectedHost row and mark an item's host as connected when its last
 * ping is within 30 seconds. ListAsync counts the filtered rows before paging, while StreamAsync
 * yields items one by one without paging. GetByIdAsync builds an edit model from the facade's
 * agent, adding its access group and the ids of groups that contain it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Models.Agent;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.Agents;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Services.Presentation
{
    public sealed class AgentFacadeListService : IAgentFacadeListService
    {
        private readonly IMasterDatabaseFactory _databaseFactory;
        /// <summary>
        /// Source of the current time for the host connection check, so tests can supply a fixed
        /// clock.
        /// </summary>
        private readonly global::Master.Common.IDateTimeProvider _dateTimeProvider;
        private readonly IMapper _mapper;

        public AgentFacadeListService(
            IMasterDatabaseFactory databaseFactory,
            global::Master.Common.IDateTimeProvider dateTimeProvider,
            IMapper mapper
        )
        {
            _databaseFactory = databaseFactory;
            _dateTimeProvider = dateTimeProvider;
            _mapper = mapper;
        }

        public async Task<ListItemsResult<AgentFacadeListItem>> ListAsync(
            AgentFacadeListFilter filter,
            ListSortingModel[] sorters,
            int skip,
            int take
        )
        {
            return await _databaseFactory.RunCustomQueryAsync<AgentFacadeCustomQueryResultItem, ListItemsResult<AgentFacadeListItem>>(async queryProvider =>
            {
                var query = BuildQuery(filter, sorters, queryProvider);

                // The count runs on the filtered and sorted query before Skip/Take, so totalCount
                // covers every match, not just the current page.
                var totalCount = await query.CountAsync();

                var items = await query
                    .Skip(skip)
                    .Take(take)
                    .ToListAsync();

                // All connected-host rows are read once per call and searched in memory for each
                // item on the page.
                var hosts = await _databaseFactory.QueryAsync<ConnectedHost>(async hostQuery =>
                    await hostQuery.ToListAsync()
                );

                foreach (var item in items)
                {
                    // Items without a host are left with whatever IsHostConnect the query
                    // produced.
                    if (item.Host != null)
                    {
                        var isConnected = false;
                        var connectedHost = hosts.FirstOrDefault(f => f.HostId == item.Host.Id);

                        if (connectedHost != null)
                        {
                            // A null LastPing becomes zero ticks, so the elapsed time equals the
                            // full current tick count and the host counts as disconnected.
                            var lastPing = connectedHost.LastPing ?? new TimeSpan().Ticks;
                            var time = new TimeSpan(_dateTimeProvider.Now.Ticks) - new TimeSpan(lastPing);

                            // The 30-second bound is inclusive: a ping 30 seconds ago counts as
                            // connected, one 31 seconds ago does not. A negative elapsed time also
                            // passes this check.
                            if (time.TotalSeconds <= 30)
                                isConnected = true;
                        }

                        item.IsHostConnect = isConnected;
                    }
                }

                return new ListItemsResult<AgentFacadeListItem>(
                    items.Select(x => new AgentFacadeListItem(x)).ToList(),
                    totalCount
                );
            });
        }

        public async Task<AgentModelEdit> GetByIdAsync(long agentId)
        {
            // The agent and its Detailed data are included so the mapper below has them loaded.
            var agentFacade = await _databaseFactory.GetByIdOrThrowAsync<AgentFacade>(
                agentId,
                QueryInclude<AgentFacade>.Define(p =>
                    p.Include(x => x.Agent)
                        .ThenInclude(t => t.Detailed)));

            var editModel = _mapper.Map<AgentModelEdit>(agentFacade.Agent);

            // Returns the ids of every agent group whose Agents collection contains this agent, or
            // an empty list if there are none.
            var groups = await _databaseFactory.QueryAsync<AgentGroup, List<long>>(async query =>
                await query.Where(w => w.Agents.Any(a => a.Id == agentId))
                    .Select(s => s.Id)
                    .ToListAsync()
            );

            editModel.AccessGroupId = agentFacade.AccessGroupId;
            editModel.AgentGroupIds = groups;

            return editModel;
        }

        public async Task<List<DependentWorkDefinitionInputViewModel>> ListAgentDependentWorkDefinitions(int agentId)
        {
            // All work definition rows are loaded first, and the agent match is applied in memory
            // afterwards. Status is turned into its string form.
            return await _databaseFactory.RunCustomQueryAsync<WorkDefinitionQueryResultItem, List<DependentWorkDefinitionInputViewModel>>(
                async queryProvider =>
                    (await queryProvider.Query().ToListAsync())
                        .Where(x => x.Agents.Any(a => a.Id == agentId))
                        .Select(x => new DependentWorkDefinitionInputViewModel
                        {
                            Id = x.Id,
                            Name = x.Name,
                            Description = x.Description,
                            ProjectName = x.ProjectName,
                            Status = x.Status.ToString(),
                            AccessGroupId = x.AccessGroupId,
                            AccessGroupName = x.AccessGroupName
                        })
                        .ToList()
            );
        }

        public async IAsyncEnumerable<AgentFacadeListItem> StreamAsync(
            AgentFacadeListFilter filter,
            ListSortingModel[] sorters)
        {
            // Hosts are read once before streaming starts, so every streamed item is checked
            // against that one snapshot.
            var hosts = await _databaseFactory.QueryAsync<ConnectedHost>(async hostQuery =>
                await hostQuery.ToListAsync()
            );

            await foreach (var item in _databaseFactory.StreamCustomQueryAsync<AgentFacadeCustomQueryResultItem, AgentFacadeCustomQueryResultItem>(
                               queryProvider => BuildQuery(filter, sorters, queryProvider).AsAsyncEnumerable()
                           ))
            {
                if (item.Host != null)
                {
                    var isConnected = false;
                    var connectedHost = hosts.FirstOrDefault(f => f.HostId == item.Host.Id);

                    if (connectedHost != null)
                    {
                        var lastPing = connectedHost.LastPing ?? new TimeSpan().Ticks;
                        var time = new TimeSpan(_dateTimeProvider.Now.Ticks) - new TimeSpan(lastPing);

                        if (time.TotalSeconds <= 30)
                            isConnected = true;
                    }

                    item.IsHostConnect = isConnected;
                }

                // Each item is wrapped and yielded as it arrives instead of being collected into a
                // list first.
                yield return new AgentFacadeListItem(item);
            }
        }

        private IQueryable<AgentFacadeCustomQueryResultItem> BuildQuery(
            AgentFacadeListFilter filter,
            ListSortingModel[] sorters,
            ICustomDataQueryProvider<AgentFacadeCustomQueryResultItem> queryProvider
        )
        {
            var query = queryProvider.Query();

            // The text filter is added only when the builder returns a non-empty string.
            var customFilterString = AgentFacadeListExpressionTextBuilder.GetCustomFilterString(filter);

            if (!string.IsNullOrEmpty(customFilterString))
                query = query.Where(customFilterString);

            // This changes the caller's filter object, and it must run before ToExpression so the
            // updated access group fast filter is part of the expression.
            filter.UpdateAccessGroupFastFilterFromGlobalFilter();
            query = query.Where(filter.ToExpression());

            if (sorters == null || sorters.Length == 0)
            {
                // Without sorters, ordering by Agent.Id gives paging a fixed order.
                query = query.OrderBy(x => x.Agent.Id);
            }
            else
            {
                // Each sorter field name goes through MapSortingField before the ordering is
                // built.
                query = query.OrderBy(
                    sorters.ToOrdering(MapSortingField)
                );
            }

            return query;
        }

        /// <summary>
        /// Maps sort keys to property paths on the query result, for example "host" to "Host.Name".
        /// Unknown keys are returned unchanged, and matching uses the dictionary's default
        /// case-sensitive comparer, so "Host" is not mapped.
        /// </summary>
        private string MapSortingField(string field)
        {
            var map = new Dictionary<string, string>
            {
                ["agent"] = "Agent.Name",
                ["host"] = "Host.Name",
                ["description"] = "Agent.Detailed.Description",
                ["accessGroup"] = "AccessGroup.Name"
            };

            return map.TryGetValue(field, out var expr) ? expr : field;
        }
    }
}
