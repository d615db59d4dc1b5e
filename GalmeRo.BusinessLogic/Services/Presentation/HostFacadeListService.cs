/*
 * Lists host facades page by page or as a stream, and loads one host for editing. Both list paths
 * share BuildQuery, which applies a text filter, the filter's expression and an ordering. For
 * users who are not admins, each result's Agents are then cut down to those with no access group
 * or in a group the user holds HostRead permission for. GetByIdAsync reads one facade together
 * with its host and maps it to an edit model.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Services.Presentation
{
    using GalmeRo.BusinessLogic.Abstractions.Models.Host;
    using GalmeRo.BusinessLogic.Abstractions.Services;
    using GalmeRo.BusinessLogic.Specifications;
    using GalmeRo.Common.Identity;
    using Specifications.Hosts;

    public sealed class HostFacadeListService : IHostFacadeListService
    {
        private readonly IMasterDatabaseFactory _databaseFactory;
        /// <summary>
        /// Decides whether agent trimming applies, and supplies the access group ids it uses.
        /// </summary>
        private readonly IMasterUser _masterUser;
        private readonly IMapper _mapper;

        public HostFacadeListService(IMasterDatabaseFactory databaseFactory, IMasterUser masterUser, IMapper mapper)
        {
            _databaseFactory = databaseFactory;
            _masterUser = masterUser;
            _mapper = mapper;
        }

        public async Task<ListItemsResult<HostFacadeListItem>> ListAsync(HostFacadeListFilter filter, ListSortingModel[] sorters, int skip, int take)
        {
            return await _databaseFactory.RunCustomQueryAsync<HostFacadeCustomQueryResultItem, ListItemsResult<HostFacadeListItem>>(
                async queryProvider =>
                {
                    var query = BuildQuery(filter, sorters, queryProvider);

                    // Counted before paging, so totalCount covers every matching host regardless
                    // of skip and take.
                    var totalCount = await query.CountAsync();

                    var records = await query.Skip(skip).Take(take).ToListAsync();
                    // Trimming runs after paging and touches only Agents, so it changes neither
                    // which hosts appear nor totalCount. Admins keep all agents.
                    if (!_masterUser.IsAdmin)
                    {
                        var currentUserAccessGroups = await _masterUser.GetAccessGroupIdsAsync(PermissionEnum.HostRead);

                        foreach (var q in records)
                        {
                            // An agent stays when it has no access group or when its group id is
                            // among the user's HostRead groups. For example, with groups {3, 8},
                            // agents in groups null, 3 and 5 leave only the first two.
                            q.Agents = q.Agents.Where(w => w.AccessGroupId == null || currentUserAccessGroups.Contains((long)w.AccessGroupId)).ToList();
                        }
                    }

                    return new ListItemsResult<HostFacadeListItem>(
                        records.Select(x => new HostFacadeListItem(x)).ToList(),
                        totalCount);
                });
        }

        /// <summary>
        /// Streaming trims agents by access group in the same way as ListAsync.
        /// </summary>
        public async IAsyncEnumerable<HostFacadeListItem> StreamAsync(HostFacadeListFilter filter, ListSortingModel[] sorters)
        {
            // Access groups are fetched once before streaming starts. A null value marks an admin
            // and turns trimming off for every row.
            var currentUserAccessGroups = _masterUser.IsAdmin ? null : await _masterUser.GetAccessGroupIdsAsync(PermissionEnum.HostRead);

            await foreach (var q in _databaseFactory.StreamCustomQueryAsync<HostFacadeCustomQueryResultItem, HostFacadeCustomQueryResultItem>(
                               queryProvider => BuildQuery(filter, sorters, queryProvider).AsAsyncEnumerable()))
            {
                if (currentUserAccessGroups != null)
                    q.Agents = q.Agents.Where(w => w.AccessGroupId == null || currentUserAccessGroups.Contains((long)w.AccessGroupId)).ToList();
                yield return new HostFacadeListItem(q);
            }
        }

        public async Task<HostModelEdit> GetByIdAsync(long hostId)
        {
            var hostFacade = await _databaseFactory.GetByIdOrThrowAsync<HostFacade>(hostId,
                QueryInclude<HostFacade>.Define(p => p.Include(x => x.Host)));

            // The host is mapped to the edit model, and then AccessGroupId is taken from the
            // facade itself.
            var result = _mapper.Map<HostModelEdit>(hostFacade.Host);
            result.AccessGroupId = hostFacade.AccessGroupId;

            return result;
        }

        private IQueryable<HostFacadeCustomQueryResultItem> BuildQuery(HostFacadeListFilter filter, ListSortingModel[] sorters, ICustomDataQueryProvider<HostFacadeCustomQueryResultItem> queryProvider)
        {
            var query = queryProvider.Query();

            var customFilter = HostFacadeListExpressionTextBuilder.GetCustomFilterString(filter);
            if (!string.IsNullOrEmpty(customFilter))
            {
                query = query.Where(customFilter);
            }

            // This call changes the caller's filter object, so it must come before ToExpression
            // for the predicate to include those changes.
            filter.UpdateAccessGroupFastFilterFromGlobalFilter();

            query = query.Where(filter.ToExpression());

            // Apply sorting
            if (sorters == null || sorters.Length == 0)
            {
                // The default order by host id gives Skip and Take a defined order when no sorters
                // are given.
                query = query.OrderBy(x => x.Host.Id);
            }
            else
            {
                query = query.OrderBy(sorters.ToOrdering(MapSortingField));
            }

            return query;
        }

        private static string MapSortingField(string field)
        {
            var fieldMappings = new Dictionary<string, string>
            {
                ["host"] = "Host.Name",
                ["description"] = "Host.Description",
                ["version"] = "HostVersion",
                ["accessGroup"] = "AccessGroup.Name"
            };

            // Null, empty and unknown names are returned as given. Known names map to property
            // paths, for example "host" to "Host.Name" and "accessGroup" to "AccessGroup.Name".
            return string.IsNullOrEmpty(field) || !fieldMappings.ContainsKey(field) ? field : fieldMappings[field];
        }
    }
}
