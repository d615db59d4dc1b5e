/*
 * Lists, streams, reads, creates, updates and deletes hosts, and issues host tokens, all through
 * the master database factory. ListAsync and StreamAsync both build their query with BuildQuery,
 * which applies a text filter, the filter's expression and an ordering. For non-admin users they
 * then drop agents whose access group the user cannot read. Each host is stored as a Host row plus
 * a HostAdminFacade row with the same Id that holds the access group, and create, read and update
 * work on both rows. Writes run inside RunInTransactionAsync, and their changes are committed
 * through CommitAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Models.Host;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.Hosts;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.ViewModels.Lists;
using HostCustomQueryResultItem = GalmeRo.Common.Models.CustomQueryModels.HostCustomQueryResultItem;

namespace GalmeRo.BusinessLogic.Services.Presentation
{
    /// <summary>
    /// Host list service.
    /// </summary>
    public sealed class HostListService : IHostListService
    {
        private readonly IMasterDatabaseFactory _databaseFactory;
        private readonly IIdentityService _identityService;
        /// <summary>
        /// Decides whether agent lists are trimmed, and supplies the access group ids the current
        /// user holds for HostRead.
        /// </summary>
        private readonly IMasterUser _masterUser;
        /// <summary>
        /// Declared on the interface category while the constructor receives
        /// ILogger&lt;HostListService&gt;; ILogger&lt;T&gt; is covariant, so the assignment
        /// compiles.
        /// </summary>
        private readonly ILogger<IHostListService> _logger;
        private readonly IMapper _mapper;

        public HostListService(
            IMasterDatabaseFactory databaseFactory,
            IIdentityService identityService,
            IMasterUser masterUser,
            ILogger<HostListService> logger,
            IMapper mapper)
        {
            _databaseFactory = databaseFactory;
            _identityService = identityService;
            _masterUser = masterUser;
            _logger = logger;
            _mapper = mapper;
        }

        /// <inheritdoc/>
        public async Task<ListItemsResult<HostListItem>> ListAsync(
            HostListFilter filter,
            ListSortingModel[] sorters,
            int skip,
            int take)
        {
            return await _databaseFactory.RunCustomQueryAsync<HostCustomQueryResultItem, ListItemsResult<HostListItem>>(async queryProvider =>
            {
                var query = BuildQuery(filter, sorters, queryProvider);

                // The count covers every matching row before paging. For example, 230 matches with
                // skip 200 and take 50 give 30 records but a totalCount of 230.
                var totalCount = await query.CountAsync();
                var records = await query
                    .Skip(skip)
                    .Take(take)
                    .ToListAsync();

                // The trimming runs after paging and only changes each host's Agents, so a host
                // whose agents are all hidden still appears and totalCount is unchanged.
                if (!_masterUser.IsAdmin)
                {
                    var currentUserAccessGroups = await _masterUser.GetAccessGroupIdsAsync(GalmeRo.Common.Enums.PermissionEnum.HostRead);

                    foreach (var q in records)
                    {
                        // An agent with no access group is always kept. With user groups {3, 5},
                        // agents in groups null, 3 and 7 leave only the null and 3 agents.
                        q.Agents = q.Agents.Where(w => !w.AccessGroupId.HasValue || currentUserAccessGroups.Contains(w.AccessGroupId.Value)).ToList();
                    }
                }

                // Items are built only after trimming, so each HostListItem sees the reduced agent
                // list.
                var items = records.Select(x => new HostListItem(x)).ToList();

                return new ListItemsResult<HostListItem>(items, totalCount);
            });
        }

        /// <inheritdoc/>
        public IAsyncEnumerable<HostListItem> StreamAsync(
            HostListFilter filter,
            ListSortingModel[] sorters)
        {
            // Streaming applies the same filter and ordering as ListAsync and hides agents
            // by access group in the same way.
            return _databaseFactory.StreamCustomQueryAsync<HostCustomQueryResultItem, HostListItem>(queryProvider =>
            {
                var query = BuildQuery(filter, sorters, queryProvider);

                // ToVisibleItemsAsync is an async iterator, so no rows are read and no access
                // groups are fetched until the caller starts enumerating.
                return ToVisibleItemsAsync(query.AsAsyncEnumerable());
            });
        }

        /// <summary>
        /// Applies the same agent visibility rule as ListAsync, one record at a time, without
        /// buffering the stream.
        /// </summary>
        private async IAsyncEnumerable<HostListItem> ToVisibleItemsAsync(IAsyncEnumerable<HostCustomQueryResultItem> records)
        {
            if (_masterUser.IsAdmin)
            {
                await foreach (var q in records)
                {
                    yield return new HostListItem(q);
                }

                // Ends the admin path so the trimming loop below never runs for admins.
                yield break;
            }

            // The group lookup happens once per enumeration, before the first record, rather than
            // once per host.
            var currentUserAccessGroups = await _masterUser.GetAccessGroupIdsAsync(GalmeRo.Common.Enums.PermissionEnum.HostRead);

            await foreach (var q in records)
            {
                q.Agents = q.Agents.Where(w => !w.AccessGroupId.HasValue || currentUserAccessGroups.Contains(w.AccessGroupId.Value)).ToList();
                yield return new HostListItem(q);
            }
        }

        /// <inheritdoc/>
        public async Task<HostModelEdit> GetByIdAsync(long hostId)
        {
            // The edit model is mapped from the Host row. The access group is then copied from the
            // matching HostAdminFacade row.
            var host = await _databaseFactory.GetByIdOrThrowAsync<Host>(hostId);

            var editModel = _mapper.Map<HostModelEdit>(host);

            // EF Core's FirstAsync throws InvalidOperationException when no facade row has this
            // Id.
            var resultEditHost = await _databaseFactory.QuerySingleAsync<HostAdminFacade>(async query => await query.FirstAsync(f => f.Id == hostId));

            editModel.AccessGroupId = resultEditHost.AccessGroupId;

            return editModel;
        }

        /// <inheritdoc/>
        public async Task<long?> CreateAsync(HostModelNew model)
        {
            // Both inserts share one transaction, so a failure before CommitAsync leaves neither
            // the host nor its facade row committed.
            var hostId = await _databaseFactory.RunInTransactionAsync(async database =>
            {
                var hostItem = new Host(model.Key)
                {
                    Name = model.Name,
                    Description = model.Description,
                    WithCredential = model.WithCredential,
                    ScreenHeight = model.ScreenHeight,
                    ScreenWidth = model.ScreenWidth,
                    AgentsLimit = model.AgentsLimit,
                };

                var sourceHost = database.Insert(hostItem);

                // The host is saved before the facade is built so that sourceHost.Id can be read
                // for the facade's Id.
                await database.SaveChangesWithoutTransactionCommitAsync();

                var editHost = new HostAdminFacade()
                {
                    Id = sourceHost.Id,
                    AccessGroupId = model.AccessGroupId,
                };

                database.Insert(editHost);

                await database.CommitAsync();

                _logger.LogInformation("Host successfully created. ID: {hostId}", hostItem.Id);

                // The cast makes the lambda return long?, matching CreateAsync's result type.
                return (long?)hostItem.Id;
            });

            return hostId;
        }

        /// <inheritdoc/>
        public async Task<HostUpdateResult> UpdateAsync(HostModelEdit model)
        {
            return await _databaseFactory.RunInTransactionAsync(async database =>
            {
                var host = await database.GetByIdOrThrowAsync<Host>(model.Id);
                host.Name = model.Name;
                host.Description = model.Description;
                host.WithCredential = model.WithCredential;
                host.AgentsLimit = model.AgentsLimit;

                // Screen size is kept only for hosts with credentials. Otherwise both dimensions
                // are cleared and the model's values are ignored.
                if (host.WithCredential)
                {
                    host.ScreenWidth = model.ScreenWidth;
                    host.ScreenHeight = model.ScreenHeight;
                }
                else
                {
                    host.ScreenWidth = null;
                    host.ScreenHeight = null;
                }

                // This uses GetByIdAsync rather than the throwing variant, and the facade shares
                // the host's Id.
                var editHost = await database.GetByIdAsync<HostAdminFacade>(host.Id);
                editHost.AccessGroupId = model.AccessGroupId;

                // No separate update call is made; the property changes on host and editHost are
                // expected to be written by this commit.
                await database.CommitAsync();

                _logger.LogInformation("Host {hostId} successfully updated", host.Id);

                return new HostUpdateResult
                {
                    Id = host.Id,
                };
            });
        }

        /// <inheritdoc/>
        public async Task<HostUpdateResult> DeleteByIdAsync(long hostId)
        {
            return await _databaseFactory.RunInTransactionAsync(async database =>
            {
                var host = await database.GetByIdOrThrowAsync<Host>(hostId);

                // Agents pointing at the host are gathered as an Id-to-Name map, so the caller can
                // show which agents block deletion.
                var agentsQuery = database.FindAll<Agent>(x => x.HostId == hostId);

                var updateResult = new HostUpdateResult
                {
                    Id = host.Id,
                    Name = host.Name,
                    DependentAgents = await agentsQuery.ToDictionaryAsync(k => k.Id, v => v.Name),
                };

                // The host is removed and committed only when it has no dependent agents.
                // Otherwise nothing is committed and the result lists the blockers.
                if (!updateResult.HasAnyDependencies)
                {
                    database.Remove(host);
                    await database.CommitAsync();

                    _logger.LogInformation("Host {hostId} successfully deleted.", host.Id);
                }
                else
                {
                    _logger.LogInformation("Host {hostId} has dependencies and cannot be deleted", host.Id);
                }

                return updateResult;
            });
        }

        /// <inheritdoc/>
        public async Task<HostTokenModel> GetTokenAsync(Guid key)
        {
            // A missing key raises ItemNotFoundException. If the identity service yields no
            // identity, default (null) is returned instead of a token.
            var host = await _databaseFactory.QuerySingleAsync<Host>(async query => await query.FirstOrDefaultAsync(x => x.Key == key)) ?? throw new ItemNotFoundException($"Could not find host with Key: {key}");

            var hostIdentity = _identityService.GetHostIdentity(host);

            if (hostIdentity != null)
            {
                var token = _identityService.BuildTokenByClaims(hostIdentity);
                return new HostTokenModel(hostIdentity.Name, token);
            }

            return default;
        }

        private IQueryable<HostCustomQueryResultItem> BuildQuery(
            HostListFilter filter,
            ListSortingModel[] sorters,
            ICustomDataQueryProvider<HostCustomQueryResultItem> queryProvider)
        {
            // The raw filter string is applied first. The filter object is then updated before
            // ToExpression, so its fast access-group filter is part of the expression.
            var query = queryProvider.Query();

            var customFilterText = HostListExpressionTextBuilder.GetCustomFilterString(filter);

            if (!string.IsNullOrEmpty(customFilterText))
            {
                query = query.Where(customFilterText);
            }

            // This mutates the caller's filter instance.
            filter.UpdateAccessGroupFastFilterFromGlobalFilter();

            query = query.Where(filter.ToExpression());

            if (sorters == null || sorters.Length == 0)
            {
                // Without sorters, ordering by Id gives Skip/Take a deterministic page order.
                query = query.OrderBy(x => x.Id);
            }
            else
            {
                // Each sorter's field name is passed through MapSortingField before the ordering
                // is built.
                query = query.OrderBy(sorters.ToOrdering(MapSortingField));
            }

            return query;
        }

        /// <summary>
        /// Maps client sort keys to property paths on the query item, for example "version" to
        /// "HostVersion" and "accessGroup" to "AccessGroup.Name".
        /// </summary>
        private static string MapSortingField(string field)
        {
            // The dictionary is rebuilt on every call and uses the default case-sensitive
            // comparer, so "Host" does not match "host".
            var mapping = new Dictionary<string, string>
            {
                { "host", nameof(HostCustomQueryResultItem.Name) },
                { "description", nameof(HostCustomQueryResultItem.Description) },
                { "version", nameof(HostCustomQueryResultItem.HostVersion) },
                { "accessGroup", nameof(HostCustomQueryResultItem.AccessGroup) + "." + nameof(HostCustomQueryResultItem.AccessGroup.Name) },
            };

            // Empty or unknown keys pass through unchanged. For example, "Id" stays "Id" and is
            // sorted on directly.
            if (string.IsNullOrEmpty(field) || !mapping.ContainsKey(field))
            {
                return field;
            }

            return mapping[field];
        }
    }
}
