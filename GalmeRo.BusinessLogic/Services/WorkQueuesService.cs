/*
 * Lists, streams, reads, creates, updates and deletes work queues, and reads the work items in a
 * queue, all through the master database factory. ListAsync and StreamAsync share BuildQuery,
 * which projects each queue into a WorkQueueViewModel and then applies the dynamic text filter,
 * the filter's own expression and optional sorting. The write methods run inside
 * RunInTransactionAsync and call CommitAsync as their last step. AutoMapper converts between
 * entities and the public models.
 */
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using AutoMapper;
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Models.WorkQueues;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Exceptions;
using GalmeRo.BusinessLogic.Specifications.Works;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Services;

public class WorkQueuesService : IWorkQueuesService
{
    private readonly IMasterDatabaseFactory _databaseFactory;
	private readonly IMapper _mapper;

	public WorkQueuesService(IMasterDatabaseFactory databaseFactory, IMapper mapper)
	{
		_databaseFactory = databaseFactory;
		_mapper = mapper;
	}

    public async Task<ListItemsResult<WorkQueueListItem>> ListAsync(WorkQueueListFilter filter, ListSortingModel[] sorters, long skip, long take)
    {
	    return await _databaseFactory.QueryAsync<WorkQueue, ListItemsResult<WorkQueueListItem>>(async query =>
	    {
		    var listQuery = BuildQuery(filter, sorters, query);

		    // The page and the count both run against the same filtered, sorted query, so the
		    // count is the total that matches the filter, not the page size.
		    var workQueues = await listQuery.Skip((int)skip).Take((int)take).Select(workQueue => new WorkQueueListItem(workQueue)).ToListAsync();
            var workQueuesCount = await listQuery.CountAsync();

		    return new ListItemsResult<WorkQueueListItem>(workQueues, workQueuesCount);
	    });
    }

    public IAsyncEnumerable<WorkQueueListItem> StreamAsync(WorkQueueListFilter filter, ListSortingModel[] sorters)
    {
	    return _databaseFactory.StreamQueryAsync<WorkQueue, WorkQueueListItem>(query =>
	    {
		    var listQuery = BuildQuery(filter, sorters, query);

		    // Unlike ListAsync there is no paging: the whole filtered, sorted result is streamed
		    // item by item.
		    return listQuery.Select(workQueue => new WorkQueueListItem(workQueue)).AsAsyncEnumerable();
	    });

    }
    
    public async Task<WorkQueueModel> GetAsync(long id)
    {
        var result = await _databaseFactory.GetByIdAsync<WorkQueue>(id);
		// A missing id gives null rather than an exception.
		return result == null ? null : _mapper.Map<WorkQueueModel>(result);
    }

    public async Task<bool> TaskExistsAsync(int taskId)
    {
        // Only checks that a WorkDefinition with this id exists; it does not check which queue it
        // belongs to.
        return await _databaseFactory.HasAnyAsync<GalmeRo.Common.Models.Entities.WorkDefinition>(item => item.Id == taskId);
    }

    public async Task<IEnumerable<TaskQueueItemModelApiProjection>> ListTaskQueueItemsByStatusesAsync(int taskQueueId, IEnumerable<TaskQueueItemStatus> statusArray, int? taskId = null)
    {
        var result = await ListTaskQueueItemsAsync(taskQueueId, taskId);
        // Status filtering runs in memory after every item of the queue is loaded. For example,
        // statuses {New} keep only the loaded items whose converted status is New.
        return result.Where(i => statusArray.Contains(i.TaskQueueItemStatus));
    }
    
    public async Task<IEnumerable<TaskQueueItemModelApiProjection>> ListTaskQueueItemsAsync(int taskQueueId, int? taskId = null)
    {
        // Each WorkItem becomes a projection in which both TaskQueueItemId and TaskHistoryId come
        // from the item id. A null taskId disables the task filter, so every item in the queue is
        // returned, ordered by item id.
        var results = await _databaseFactory.QueryAsync<WorkItem, TaskQueueItemModelApiProjection>(async items => await items
            .Select(i => new TaskQueueItemModelApiProjection()
            {
                TaskId = (int?)i.WorkDefinitionId,
                TaskQueueId = (int)i.WorkQueueId,
                TaskName = i.WorkDefinition.Name,
                AgentId = (int?)i.AgentId,
                EntryTime = i.CreationTime,
                TaskQueueItemId = (int?)i.Id,
                TaskQueueItemStatus = WorkItemStatuses.Convert(i.WorkStatus),
                LastStartTime = i.ExecutionStartTime,
                AgentName = i.Agent.Name,
                TaskHistoryId = (int?)i.Id
            })
            .Where(i => taskId == null || i.TaskId == taskId)
            .Where(i => i.TaskQueueId == taskQueueId)
            .OrderBy(i => i.TaskQueueItemId)
            .ToListAsync());


	    return results.Select(i => _mapper.Map<TaskQueueItemModelApiProjection>(i));
    }

    public async Task<long> CreateAsync(WorkQueueModelNew model)
    {
	    return await _databaseFactory.RunInTransactionAsync(async db =>
		{
			var newWorkQueue = _mapper.Map<WorkQueue>(model);
			// The license links point at the new queue object rather than at an id, because the id
			// is read only after the commit.
			db.Insert(newWorkQueue);
			
			// On create, a null license list just means no links; UpdateAsync instead treats null
			// as "remove all links".
			if (model.RobotLicensesIds != null)
			{
				var robotLicensesToAdd = model.RobotLicensesIds
					.Select(p => new WorkQueueRobotLicense { RobotLicenseId = p, WorkQueue = newWorkQueue })
					.ToList();

				db.InsertRange(robotLicensesToAdd);
			}

			await db.CommitAsync();

			return newWorkQueue.Id;
		});
    }

    public async Task UpdateAsync(WorkQueueModelEdit model)
    {
	    await _databaseFactory.RunInTransactionAsync(async db =>
		{
			// AccessGroup and the license links are loaded so the link collection can be compared
			// with the requested ids below.
			var savedWorkQueue = await db.GetByIdAsync(model.Id,
				QueryInclude<WorkQueue>.Define(x => x.Include(p => p.AccessGroup).Include(p => p.WorkQueueRobotLicenses)));

			savedWorkQueue.Name = model.Name;
			savedWorkQueue.Description = model.Description;
			savedWorkQueue.Type = model.Type;
			savedWorkQueue.AccessGroupId = model.AccessGroupId;

			if (model.RobotLicensesIds != null)
			{
				// The links are synced in two steps. Links whose license is no longer requested
				// are removed, and then only ids not already linked are inserted. Example: saved
				// {1,2} and requested {2,3} removes 1, keeps 2 and inserts 3.
				savedWorkQueue.WorkQueueRobotLicenses.RemoveAll(p => !model.RobotLicensesIds.Contains(p.RobotLicenseId));

				var robotLicensesToAdd = model.RobotLicensesIds
					.Where(p => savedWorkQueue.WorkQueueRobotLicenses.All(p1 => p1.RobotLicenseId != p))
					.Select(p => new WorkQueueRobotLicense { WorkQueueId = savedWorkQueue.Id, RobotLicenseId = p })
					.ToList();

				db.InsertRange(robotLicensesToAdd);
			}
			else
			{
				savedWorkQueue.WorkQueueRobotLicenses.Clear();
			}
			
			db.Update(savedWorkQueue);

			await db.CommitAsync();
		});
    }

    public async Task DeleteAsync(long id)
    {
	    await _databaseFactory.RunInTransactionAsync(async db =>
		{
			var savedWorkQueue = await db.GetByIdAsync(id, QueryInclude<WorkQueue>.Define(x => x.Include(p => p.WorkDefinitions).Include(p => p.WorkQueueRobotLicenses).Include(p => p.Works)));

			// Deletion is refused while any work definition still uses the queue. The exception
			// carries an id-to-name map of those definitions.
			if (savedWorkQueue?.WorkDefinitions is { Count: > 0 })
			{
				throw new ReferencesFoundException(ReferenceType.Queue, savedWorkQueue.WorkDefinitions.ToDictionary(k => k.Id, v => v.Name));
			}

			// License links and works are removed together with the queue in the same transaction,
			// so one commit deletes all of them.
			db.RemoveRange(savedWorkQueue.WorkQueueRobotLicenses);

			db.RemoveRange(savedWorkQueue.Works);

			db.Remove(savedWorkQueue);

			await db.CommitAsync();
		});
    }

    private IQueryable<WorkQueueViewModel> BuildQuery(WorkQueueListFilter filter, ListSortingModel[] sorters, IQueryable<WorkQueue> workQueues)
    {
	    // Empty descriptions become an empty string. A license with an empty name shows its
	    // LicenseUid instead. The new and in-progress counts are computed from the queue's works
	    // as part of the same projection.
	    var query = workQueues
		    .Select(s => new WorkQueueViewModel
		    {
			    Id = s.Id,
			    Name = s.Name,
			    WorkQueueDescription = s.Description ?? string.Empty,
			    WorkQueueType = s.Type,
			    Licenses = s.WorkQueueRobotLicenses
				    .Select(l => new RobotLicense
				    {
					    Id = l.RobotLicenseId,
					    Name = string.IsNullOrEmpty(l.RobotLicense.Name) ? l.RobotLicense.LicenseUid : l.RobotLicense.Name
				    })
				    .ToList(),
			    NewElementsCount = s.Works.Count(c => c.WorkStatus == WorkStatus.New),
			    ProcessingElementsCount = s.Works.Count(c => c.WorkStatus == WorkStatus.InProgress),
			    AccessGroupId = s.AccessGroupId,
			    AccessGroupName = s.AccessGroupId != null ? s.AccessGroup.Name : null,
				CreatedOn = s.CreatedOn,
				ModifiedOn = s.ModifiedOn
			}).AsQueryable();

	    // The predicate text is parsed by System.Linq.Dynamic.Core against WorkQueueViewModel
	    // properties, so it must name properties of the projection, not of the entity.
	    var customFilterPredicate = WorkQueueListExpressionTextBuilder.GetCustomFilterString(filter);
	    if (!string.IsNullOrEmpty(customFilterPredicate))
	    {
		    query = query.Where(customFilterPredicate);
	    }

	    // This must run before ToExpression so that the expression built next already includes the
	    // access group from the global filter.
	    filter.UpdateAccessGroupFastFilterFromGlobalFilter();

	    query = query.Where(filter.ToExpression());

	    // With no sorters no OrderBy is applied, so Skip/Take in ListAsync pages over whatever
	    // order the database returns.
	    if (sorters != null && sorters.Any())
	    {
		    query = query.OrderBy(sorters.ToOrdering(WorkQueueMapSortingField));
	    }

	    return query;
    }

    private static string WorkQueueMapSortingField(string field)
    {
	    // Client field names are mapped to view-model property names, for example "accessGroup"
	    // becomes AccessGroupName. Empty or unknown names are returned unchanged, so a name such
	    // as "Id" must already match a property.
	    var mapping = new Dictionary<string, string>
	    {
		    { "workQueueName", nameof(WorkQueueViewModel.Name) },
		    { "workQueueDescription", nameof(WorkQueueViewModel.WorkQueueDescription) },
		    { "workQueueType", nameof(WorkQueueViewModel.WorkQueueType) },
		    { "accessGroup", nameof(WorkQueueViewModel.AccessGroupName) }
	    };

	    if (string.IsNullOrEmpty(field) || !mapping.TryGetValue(field, out var expression))
	    {
		    return field;
	    }

	    return expression;
    }
}
