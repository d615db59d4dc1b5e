/*
 * Reads and writes agent groups through a database factory. Reads use the factory's query helpers
 * and can eager-load access groups and agents. The paged list projects rows to list items, then
 * applies a text filter built from the filter and client time-zone offset, then the filter's own
 * expression. It then sorts, counts and pages. Writes run inside the factory's transaction helper
 * and commit before returning, and delete removes the group's access-group links before the group
 * itself.
 */
#nullable enable
using System.Linq.Dynamic.Core;
using GalmeRo.BusinessLogic.Abstractions.Services;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Exceptions;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;
using System.Linq.Expressions;
using Master.Common;

namespace GalmeRo.BusinessLogic.Services;

public class AgentGroupsService : IAgentGroupsService
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IDateTimeProvider _dateTimeProvider;

    #region LIFECIRCLE

    public AgentGroupsService(IMasterDatabaseFactory databaseFactory, IDateTimeProvider dateTimeProvider)
    {
        _databaseFactory = databaseFactory;
        _dateTimeProvider = dateTimeProvider;
    }

    #endregion LIFECIRCLE

    #region METHODS

    public async Task<AgentGroup> GetByIdAsync(long id)
    {
        return await _databaseFactory.QuerySingleAsync<AgentGroup>(query =>
            query.SingleOrDefaultAsync(p => p.Id == id));
    }

    public async Task<List<AgentGroup>> ListAgentGroupsByIdsAsync(List<long> agentGroupIds)
    {
        // Contains on the id list becomes a membership test in the query, so an empty list returns
        // no groups; access groups are loaded with each group.
        return (await _databaseFactory.QueryAsync<AgentGroup>(async query => { return await query.Where(w => agentGroupIds.Contains(w.Id)).ToListAsync(); },
            QueryInclude<AgentGroup>.Define(x => x.Include(i => i.AccessGroups)))).ToList();
    }

    public async Task<List<AgentGroup>> GetAllAsync(bool? loadRelatedEntities = null)
    {

        // Only an explicit true loads access groups and agents; null and false both take the plain
        // query, and both branches order by Id.
        if(loadRelatedEntities == true )
        {
            return await _databaseFactory.QueryAsync<AgentGroup, List<AgentGroup>>(async query => { return await query.OrderBy(p => p.Id).ToListAsync(); },
            QueryInclude<AgentGroup>.Define(x => x.Include(i => i.AccessGroups).Include(i=>i.Agents)));

        }
        return await _databaseFactory.QueryAsync<AgentGroup, List<AgentGroup>>(async query => { return await query.OrderBy(p => p.Id).ToListAsync(); });
    }

    public async Task<ListItemsResult<AgentGroupListItem>> ListAsync(AgentGroupsListFilter filter, ListSortingModel[] sorters, int clientTimeZoneOffset, int skip, int take)
    {
        return await _databaseFactory.QueryAsync<AgentGroup, ListItemsResult<AgentGroupListItem>>(async records =>
        {
            var foundRecords = records.Select(p => new AgentGroupListItem
            {
                Id = p.Id,
                Name = p.Name,
                Description = p.Description,
                CreatedOn = p.CreatedOn,
                ModifiedOn = p.ModifiedOn
            });

            // The text filter is applied only when it is non-empty, as a Dynamic LINQ predicate
            // over the projected list item properties.
            var customFilter = ExpressionTextBuilder.GetCustomFilterString(filter, _dateTimeProvider, clientTimeZoneOffset);
            if (!string.IsNullOrEmpty(customFilter))
                foundRecords = foundRecords.Where(customFilter);

            // The filter's expression narrows the result further, on top of any text filter.
            foundRecords = foundRecords.Where(filter.ToExpression());

            // With no sorters, ordering by Id keeps Skip and Take pages stable between calls.
            if (sorters == null || sorters.Length == 0)
                foundRecords = foundRecords.OrderBy(x => x.Id);
            else
                foundRecords = foundRecords.OrderBy(sorters.ToOrdering(p => p));

            // The count runs before paging, so it covers every matching row; for 45 matches with
            // skip 20 and take 10, items 21 to 30 are returned with a total of 45.
            var totalCount = await foundRecords.CountAsync();

            var foundItems = await foundRecords
                .Skip(skip)
                .Take(take)
                .ToListAsync();

            return new ListItemsResult<AgentGroupListItem>(foundItems.ToList(), totalCount);
        });
    }

    public async Task<AgentGroup> CreateAsync(AgentGroup agentGroup)
    {
        return await _databaseFactory.RunInTransactionAsync(async db =>
        {
            // The value returned by Insert is handed back to the caller after the commit.
            var newAgentGroup = db.Insert(agentGroup);
            await db.CommitAsync();
            return newAgentGroup;
        });
    }

    public async Task UpdateAsync(AgentGroup agentGroup)
    {
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            // An unknown id throws EntityNotFoundException; otherwise only Name and Description
            // are copied onto the tracked entity.
            var oldAgentGroup = await db.GetByIdAsync<AgentGroup>(agentGroup.Id);
            if (oldAgentGroup == null)
                throw new EntityNotFoundException();

            oldAgentGroup.Name = agentGroup.Name;
            oldAgentGroup.Description = agentGroup.Description;

            await db.CommitAsync();
        });
    }

    public async Task DeleteAsync(long id)
    {
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            // The link rows to access groups are removed first, in the same transaction as the
            // group itself.
            var relations = await db.FindAll<AccessGroupToAgentGroup>(relationsQuery => relationsQuery.AgentGroupId == id).ToListAsync();
            db.RemoveRange(relations);
            var dbModel = await db.GetByIdAsync<AgentGroup>(id);
            db.Remove(dbModel);
            await db.CommitAsync();
        });
    }

    public async Task<Dictionary<long, string>> GetBindedAgentsAsync(long id)
    {
        // Agents linked to the group come back keyed by agent Id, with the agent's name as the
        // value.
        return await _databaseFactory.QueryAsync<Agent, Dictionary<long, string>>(async query => await query.Where(w => w.AgentGroups.Any(a => a.Id == id)).ToDictionaryAsync(k => k.Id, v => v.Name));
    }

    #endregion METHODS
}
