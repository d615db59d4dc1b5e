/*
 * Lists, streams, reads, creates, updates and deletes work definitions through the master database
 * factory. The list methods start from a custom query, apply an optional default-queue
 * restriction, a dynamic filter string and the filter's own expression, then sort and page it.
 * Create and update check every supplied agent group id before opening a transaction, then write
 * and commit inside RunInTransactionAsync. Update and delete share
 * ClearWorksByWorkDefinitionIdAsync, which cancels the definition's New work items when its queue
 * changes or it is removed. Delete removes the definition only when the collected schemas,
 * schedulers and webhook subscriptions report no dependencies.
 */
using System.Linq.Dynamic.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Models.WorkDefinitions;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.Services.Bll;
using GalmeRo.BusinessLogic.Exceptions;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.Works;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Exceptions;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels.Lists;
using GalmeRo.EventHandling.Abstractions.Enums;
using GalmeRo.EventHandling.Abstractions.Services;
using GalmeRo.Workflows.Services.Contracts;


namespace GalmeRo.BusinessLogic.Services;


public partial class WorkDefinitionListService : IWorkDefinitionListService
{
	private readonly IMasterDatabaseFactory _databaseFactory;

	private readonly IWorkflowSchemaService _workflowSchemaService;

	private readonly IMapper _mapper;

	private readonly ILogger<IWorkDefinitionListService> _logger;

	private readonly IEventSubscriptionService _eventSubscriptionService;

	/// <summary>
	/// Used only by ClearWorksByWorkDefinitionIdAsync, to release locks held by work items as they
	/// are canceled.
	/// </summary>
	private readonly IWorkItemResourcesManager _workItemResourcesManager;

	public WorkDefinitionListService(IMasterDatabaseFactory db, IWorkflowSchemaService workflowSchemaService, IMapper mapper, ILogger<WorkDefinitionListService> logger, IEventSubscriptionService eventSubscriptionService, IWorkItemResourcesManager workItemResourcesManager)
	{
		_databaseFactory = db;
		_workflowSchemaService = workflowSchemaService;
		_mapper = mapper;
		_logger = logger;
		_eventSubscriptionService = eventSubscriptionService;
		_workItemResourcesManager = workItemResourcesManager;
	}

	/// <summary>
	/// Returns one page plus the count of every row that passes the filters. The count runs on the
	/// filtered query before Skip/Take, so skip 20 and take 10 over 35 matching rows gives 10 items
	/// and a totalCount of 35.
	/// </summary>
	public async Task<ListItemsResult<WorkDefinitionUiListItem>> UiListAsync(WorkDefinitionUiListFilter filter, ListSortingModel[] sorters, int skip, int take, bool showDefault = false)
	{
		return await _databaseFactory.RunCustomQueryAsync(async delegate(ICustomDataQueryProvider<WorkDefinitionUiQueryResultItem> queryProvider)
		{
			IQueryable<WorkDefinitionUiQueryResultItem> query = queryProvider.Query();
			string customFilterString = WorkDefinitionUiListExpressionTextBuilder.GetCustomFilterString(filter);
			if (showDefault)
			{
				// With showDefault, only definitions in the default work queue are kept, before
				// any other filter is applied.
				query = query.Where((WorkDefinitionUiQueryResultItem u) => u.QueueId == WorkQueues.DefaultWorkQueueId);
			}
			if (!string.IsNullOrEmpty(customFilterString))
			{
				query = DynamicQueryableExtensions.Where(query, customFilterString);
			}
			// This must run before ToExpression so that the expression is built from the
			// access-group fast filter after it has been updated from the global filter.
			filter.UpdateAccessGroupFastFilterFromGlobalFilter();
			query = query.Where(filter.ToExpression());
			if (sorters == null || sorters.Length == 0)
			{
				// Without sorters the query is ordered by Id, which gives Skip/Take a fixed order
				// across pages.
				query = query.OrderBy((WorkDefinitionUiQueryResultItem x) => x.Id);
			}
			else
			{
				// Sort field names pass through MapSortingField, so UI names such as "queue"
				// become query properties such as "QueueName".
				query = DynamicQueryableExtensions.OrderBy(query, sorters.ToOrdering(MapSortingField));
			}
			List<WorkDefinitionUiQueryResultItem> items = await EntityFrameworkQueryableExtensions.ToListAsync(query.Skip(skip).Take(take));
			int totalCount = await EntityFrameworkQueryableExtensions.CountAsync(query);
			return new ListItemsResult<WorkDefinitionUiListItem>(items.Select((WorkDefinitionUiQueryResultItem x) => new WorkDefinitionUiListItem(x)).ToList(), totalCount);
		});
	}

	/// <summary>
	/// Runs the total count and the page as two separate custom queries; totalCount is taken from
	/// the first, or from the filtered page query when showDefault is set, and returned with the page
	/// from the second.
	/// </summary>
	public async Task<ListItemsResult<WorkDefinitionListItem>> ListAsync(WorkDefinitionListFilter filter, ListSortingModel[] sorters, int skip, int take, bool showDefault = false)
	{
		// The count query never applies the showDefault restriction; it sees only the dynamic
		// filter string and the count expression. Its OrderBy does not change the number returned.
		int totalCount = await _databaseFactory.RunCustomQueryAsync(async delegate(ICustomDataQueryProvider<WorkDefinitionCountQueryResultItem> queryProvider)
		{
			IQueryable<WorkDefinitionCountQueryResultItem> countQuery = queryProvider.Query();
			string customFilterString = WorkDefinitionListExpressionTextBuilder.GetCustomFilterString(filter);
			if (!string.IsNullOrEmpty(customFilterString))
			{
				countQuery = DynamicQueryableExtensions.Where(countQuery, customFilterString);
			}
			// This call changes the filter object that the page query below also uses, so the
			// count query has to run first.
			filter.UpdateAccessGroupFastFilterFromGlobalFilter();
			countQuery = countQuery.Where(filter.ToCountExpression());
			if (sorters == null || sorters.Length == 0)
			{
				countQuery = countQuery.OrderBy((WorkDefinitionCountQueryResultItem x) => x.Id);
			}
			else
			{
				countQuery = DynamicQueryableExtensions.OrderBy(countQuery, sorters.ToOrdering(MapSortingField));
			}
			return await EntityFrameworkQueryableExtensions.CountAsync(countQuery);
		});
		return await _databaseFactory.RunCustomQueryAsync(async delegate(ICustomDataQueryProvider<WorkDefinitionQueryResultItem> queryProvider)
		{
			IQueryable<WorkDefinitionQueryResultItem> query = queryProvider.Query();
			string customFilterString = WorkDefinitionListExpressionTextBuilder.GetCustomFilterString(filter);
			if (showDefault)
			{
				query = query.Where((WorkDefinitionQueryResultItem u) => u.QueueId == WorkQueues.DefaultWorkQueueId);
			}
			if (!string.IsNullOrEmpty(customFilterString))
			{
				query = DynamicQueryableExtensions.Where(query, customFilterString);
			}
			// By this point the count delegate has already updated the access-group fast filter on
			// the same filter object, so ToExpression builds from the updated state.
			query = query.Where(filter.ToExpression());
			if (sorters == null || sorters.Length == 0)
			{
				query = query.OrderBy((WorkDefinitionQueryResultItem x) => x.Id);
			}
			else
			{
				query = DynamicQueryableExtensions.OrderBy(query, sorters.ToOrdering(MapSortingField));
			}
			List<WorkDefinitionQueryResultItem> items = await EntityFrameworkQueryableExtensions.ToListAsync(query.Skip(skip).Take(take));
			// The count from the first query ignores showDefault, so with showDefault the filtered
			// page query is counted again. For example, 50 definitions in total with 8 in the
			// default queue gives 8.
			int filteredTotalCount = showDefault ? await EntityFrameworkQueryableExtensions.CountAsync(query) : totalCount;
			return new ListItemsResult<WorkDefinitionListItem>(items.Select((WorkDefinitionQueryResultItem x) => new WorkDefinitionListItem(x)).ToList(), filteredTotalCount);
		});
	}

	/// <summary>
	/// Applies the same filtering and sorting as UiListAsync but with no paging, and yields items
	/// lazily as the caller enumerates them.
	/// </summary>
	public IAsyncEnumerable<WorkDefinitionUiListItem> StreamAsync(WorkDefinitionUiListFilter filter, ListSortingModel[] sorters, bool showDefault = false)
	{
		return _databaseFactory.StreamCustomQueryAsync(delegate(ICustomDataQueryProvider<WorkDefinitionUiQueryResultItem> queryProvider)
		{
			IQueryable<WorkDefinitionUiQueryResultItem> query = queryProvider.Query();
			string customFilterString = WorkDefinitionUiListExpressionTextBuilder.GetCustomFilterString(filter);
			if (showDefault)
			{
				query = query.Where((WorkDefinitionUiQueryResultItem u) => u.QueueId == WorkQueues.DefaultWorkQueueId);
			}
			if (!string.IsNullOrEmpty(customFilterString))
			{
				query = DynamicQueryableExtensions.Where(query, customFilterString);
			}
			filter.UpdateAccessGroupFastFilterFromGlobalFilter();
			query = query.Where(filter.ToExpression());
			if (sorters == null || sorters.Length == 0)
			{
				query = query.OrderBy((WorkDefinitionUiQueryResultItem x) => x.Id);
			}
			else
			{
				query = DynamicQueryableExtensions.OrderBy(query, sorters.ToOrdering(MapSortingField));
			}
			return query.Select((WorkDefinitionUiQueryResultItem x) => new WorkDefinitionUiListItem(x)).AsAsyncEnumerable();
		});
	}

	/// <summary>
	/// When withoutIncludes is true, the entity is loaded with the empty include set; otherwise the
	/// default include set is used.
	/// </summary>
	public async Task<WorkDefinition?> GetByIdAsync(long id, bool withoutIncludes = false)
	{
		return await _databaseFactory.GetByIdAsync(id, withoutIncludes ? QueryInclude<WorkDefinition>.Empty() : QueryInclude<WorkDefinition>.Default());
	}

	/// <summary>
	/// Equivalent to GetByIdAsync(id, true). Related data is not loaded.
	/// </summary>
	public async Task<WorkDefinition?> GetDefinitionByIdAsync(long id)
	{
		return await _databaseFactory.GetByIdAsync(id, QueryInclude<WorkDefinition>.Empty());
	}

	/// <summary>
	/// Loads the parameters together with each one's RPA parameter so the mapper has them for the
	/// model. A missing id goes through GetByIdOrThrowAsync instead of yielding null.
	/// </summary>
	public async Task<WorkDefinitionModel?> GetModelByIdAsync(long id)
	{
		WorkDefinition workDefinitionResult = await _databaseFactory.GetByIdOrThrowAsync(id, QueryInclude<WorkDefinition>.Define((IQueryable<WorkDefinition> x) => x.Include((WorkDefinition i) => i.WorkDefinitionParams).ThenInclude((WorkDefinitionParameter p) => p.RpaParameter)));
		return _mapper.Map<WorkDefinitionModel>(workDefinitionResult);
	}

	public async Task<WorkDefinition?> GetByNameAsync(string name)
	{
		// No ordering is applied, so if several definitions share a name, which one
		// FirstOrDefaultAsync picks is not determined here.
		return await _databaseFactory.QuerySingleOrThrowAsync((IQueryable<WorkDefinition> definitions) => definitions.FirstOrDefaultAsync((WorkDefinition p) => p.Name == name), QueryInclude<WorkDefinition>.Empty());
	}

	/// <summary>
	/// Each agent group id is checked with its own lookup before the transaction starts. The first
	/// missing id throws RelatedEntityNotExistsException and nothing is inserted. A null
	/// AgentGroupIds list skips the check and is stored as null.
	/// </summary>
	public async Task<long?> CreateAsync(WorkDefinitionModel model)
	{
		if (model.AgentGroupIds != null)
		{
			foreach (long item in model.AgentGroupIds)
			{
				if (await _databaseFactory.GetByIdAsync<AgentGroup>(item, null) == null)
				{
					throw new RelatedEntityNotExistsException(item, "AgentGroup");
				}
			}
		}
		return await _databaseFactory.RunInTransactionAsync(async delegate(IMasterDataBase database)
		{
			// Parameters are mapped one by one with AutoMapper into new parameter entities owned
			// by the new definition.
			List<WorkDefinitionParameter> workDefinitionParams = model.WorkDefinitionParams.Select((WorkParamModel x) => _mapper.Map<WorkDefinitionParameter>(x)).ToList();
			WorkDefinition workDefinition = new WorkDefinition
			{
				Name = model.Name,
				Description = model.Description,
				ProjectId = model.ProjectId,
				LoggingMode = model.LoggingMode,
				IsRepeatable = model.IsRepeatable,
				IsDeleted = false,
				UsedProjectVersionId = model.UsedProjectVersionId,
				WorkQueueId = model.WorkQueueId,
				WorkQueueMaxUnhandledElements = model.WorkQueueMaxUnhandledElements,
				WorkQueueStartTimeout = model.WorkQueueStartTimeout,
				ExecutionTimeout = model.ExecutionTimeout,
				CreateSession = model.CreateSession,
				WorkDefinitionParams = workDefinitionParams,
				AgentGroupIds = model.AgentGroupIds?.ToArray(),
				AccessGroupId = model.AccessGroupId
			};
			workDefinition.AgentGroupIds = model.AgentGroupIds?.ToArray();
			database.Insert(workDefinition);
			await database.CommitAsync();
			_logger.LogInformation("WorkDefinition successfully created. ID: {workDefinitionId}", workDefinition.Id);
			// The Id is read only after CommitAsync has saved the insert.
			return (long?)workDefinition.Id;
		});
	}

	public async Task<WorkDefinitionUpdateResult> UpdateAsync(WorkDefinitionModel model)
	{
		// Acts as a guard before any write. A definition with no queue whose status is InProgress
		// cannot be edited. FirstAsync fails when no row has model.Id.
		await _databaseFactory.RunCustomQueryAsync(async delegate(ICustomDataQueryProvider<WorkDefinitionQueryResultItem> queryProvider)
		{
			WorkDefinitionQueryResultItem workDefinitionQueryResultItem = await queryProvider.Query().FirstAsync((WorkDefinitionQueryResultItem x) => x.Id == model.Id);
			if (!workDefinitionQueryResultItem.QueueId.HasValue && workDefinitionQueryResultItem.Status == WorkStatus.InProgress)
			{
				throw new RunningTaskEditException();
			}
			return workDefinitionQueryResultItem;
		});
		if (model.AgentGroupIds != null)
		{
			foreach (long item in model.AgentGroupIds)
			{
				if (await _databaseFactory.GetByIdAsync<AgentGroup>(item, null) == null)
				{
					throw new RelatedEntityNotExistsException(item, "AgentGroup");
				}
			}
		}
		return await _databaseFactory.RunInTransactionAsync(async delegate(IMasterDataBase database)
		{
			bool hasQueue = false;
			WorkDefinition workDefinition = await database.GetByIdOrThrowAsync<WorkDefinition>(model.Id, QueryInclude<WorkDefinition>.Define((IQueryable<WorkDefinition> x) => x.Include((WorkDefinition i) => i.WorkDefinitionParams).ThenInclude((WorkDefinitionParameter p) => p.RpaParameter)));
			// Pending work is cleared only when the queue actually changes. Otherwise hasQueue
			// stays false.
			if (model.WorkQueueId != workDefinition.WorkQueueId)
			{
				hasQueue = await ClearWorksByWorkDefinitionIdAsync(database, model.Id);
			}
			// The existing parameters are loaded, detached from the collection and deleted, then
			// replaced further down with freshly mapped ones, so the parameters are replaced as a
			// whole rather than merged.
			List<WorkDefinitionParameter> source = await database.FindAll((WorkDefinitionParameter p) => p.WorkDefinitionId == model.Id).ToListAsync();
			workDefinition.WorkDefinitionParams.Clear();
			database.RemoveRange(source);
			workDefinition.Name = model.Name;
			workDefinition.Description = model.Description;
			workDefinition.ProjectId = model.ProjectId;
			workDefinition.LoggingMode = model.LoggingMode;
			workDefinition.IsRepeatable = model.IsRepeatable;
			// Saving through update always clears the deleted flag.
			workDefinition.IsDeleted = false;
			workDefinition.UsedProjectVersionId = model.UsedProjectVersionId;
			workDefinition.WorkQueueId = model.WorkQueueId;
			workDefinition.WorkQueueMaxUnhandledElements = model.WorkQueueMaxUnhandledElements;
			workDefinition.WorkQueueStartTimeout = model.WorkQueueStartTimeout;
			workDefinition.ExecutionTimeout = model.ExecutionTimeout;
			workDefinition.CreateSession = model.CreateSession;
			workDefinition.AccessGroupId = model.AccessGroupId;
			workDefinition.AgentGroupIds = model.AgentGroupIds?.ToArray();
			workDefinition.WorkDefinitionParams = model.WorkDefinitionParams.Select((WorkParamModel x) => _mapper.Map<WorkDefinitionParameter>(x)).ToList();
			await database.CommitAsync();
			_logger.LogInformation("WorkDefinition {workDefinitionId} successfully updated", workDefinition.Id);
			return new WorkDefinitionUpdateResult
			{
				HasQueue = hasQueue
			};
		});
	}

	/// <summary>
	/// Gathers the workflow schemas, schedulers and webhook subscriptions that use the definition.
	/// The delete only goes ahead if the result reports none of them.
	/// </summary>
	public async Task<WorkDefinitionUpdateResult> DeleteByIdAsync(long workDefinitionId)
	{
		return await _databaseFactory.RunInTransactionAsync(async delegate(IMasterDataBase database)
		{
			WorkDefinition workDefinition = await database.GetByIdOrThrowAsync(workDefinitionId, QueryInclude<WorkDefinition>.Define((IQueryable<WorkDefinition> x) => x.Include((WorkDefinition i) => i.WorkDefinitionParams)));
			WorkDefinitionUpdateResult updateResult = new WorkDefinitionUpdateResult
			{
				WorkflowSchemas = await _workflowSchemaService.ListSchemasByWorkDefinitionIdAsync(workDefinitionId)
			};
			// Maps each scheduler's Id to that same Id as a string.
			Dictionary<long, string> schedulers = await EntityFrameworkQueryableExtensions.ToDictionaryAsync(database.FindAll((Scheduler x) => x.WorkDefinitionId == workDefinitionId), (Scheduler k) => k.Id, (Scheduler v) => v.Id.ToString());
			updateResult.Schedulers = schedulers;
			// Looks for webhook-call subscriptions on WorkStateChangedMessage that reference this
			// definition id.
			Dictionary<long, string> eventSubscriptions = await _eventSubscriptionService.ListSubscriptionsByUsedEntityIdAsync(workDefinitionId, "WorkStateChangedMessage", EventHandlerTypes.WebhookCall);
			updateResult.EventSubscriptions = eventSubscriptions;
			if (!updateResult.HasAnyDependencies)
			{
				// The queue is set to the default queue and the entity marked updated before it
				// and its parameters are removed within the same unit of work.
				workDefinition.WorkQueueId = WorkQueues.DefaultWorkQueueId;
				database.Update(workDefinition);
				database.Remove(workDefinition);
				database.RemoveRange(workDefinition.WorkDefinitionParams);
				// HasQueue reports whether the clearing step finished without an exception, not
				// whether any items were found.
				updateResult.HasQueue = await ClearWorksByWorkDefinitionIdAsync(database, workDefinition.Id);
				await database.CommitAsync();
				_logger.LogInformation("WorkDefinition {workDefinitionId} successfully deleted.", workDefinition.Id);
			}
			else
			{
				// When dependencies exist, nothing is modified or committed, and the caller
				// receives the lists of dependencies.
				_logger.LogInformation("WorkDefinition {workDefinitionId} has dependencies and cannot be deleted", workDefinition.Id);
			}
			return updateResult;
		});
	}

	public async Task<List<WorkDefinitionParameter>> GetParametersAsync(long workDefinitionId)
	{
		// Includes each parameter's RPA parameter. An id with no parameters gives an empty list.
		return await _databaseFactory.QueryAsync((IQueryable<WorkDefinitionParameter> items) => (from p in items
			where p.WorkDefinitionId == workDefinitionId
			select p).ToListAsync(), QueryInclude<WorkDefinitionParameter>.Define((IQueryable<WorkDefinitionParameter> x) => x.Include((WorkDefinitionParameter p) => p.RpaParameter)));
	}

	public async Task<List<IdTitlePair>> ListAllWorkDefinitionsAsync(long? accessGroupId = null)
	{
		// Deleted definitions are left out. A null accessGroupId keeps every access group. Results
		// are ordered by Id.
		return await _databaseFactory.QueryAsync((IQueryable<WorkDefinition> items) => (from x in items
			where !x.IsDeleted && (!accessGroupId.HasValue || x.AccessGroupId == accessGroupId)
			orderby x.Id
			select x).Select((WorkDefinition x) => new IdTitlePair(x.Id, x.Name)).ToListAsync(), QueryInclude<WorkDefinition>.Empty());
	}

	public async Task<bool> CheckIfExistsAsync(long workDefinitionId)
	{
		// IsDeleted is not checked, so a definition marked deleted still counts as existing.
		return await _databaseFactory.HasAnyAsync((WorkDefinition w) => w.Id == workDefinitionId);
	}

	/// <summary>
	/// Only items in New status are changed. Each one is set to Canceled, its resources are
	/// released if locked, and it is marked updated. Nothing is committed here; the caller's
	/// transaction commits. The lookup sits outside the try block, so an error there propagates,
	/// while an error inside the loop is logged and returns false. With no matching items the
	/// method returns true.
	/// </summary>
	private async Task<bool> ClearWorksByWorkDefinitionIdAsync(IMasterDataBase database, long workDefinitionId)
	{
		List<WorkItem> workItems = await database.FindAll((WorkItem p) => p.WorkDefinitionId == workDefinitionId && p.WorkStatus == WorkStatus.New).ToListAsync();
		try
		{
			if (workItems.Any())
			{
				foreach (WorkItem workItem in workItems)
				{
					workItem.WorkStatus = WorkStatus.Canceled;
					await _workItemResourcesManager.ReleaseIfLockedAsync(database, workItem);
					database.Update(workItem);
				}
				_logger.LogInformation("ClearWorksByWorkDefinitionIdAsync changed {rowsCount} rows", workItems.Count);
			}
		}
		catch (Exception innerException)
		{
			_logger.LogError(innerException, "ClearWorksByWorkDefinitionIdAsync ERROR");
			return false;
		}
		return true;
	}

	private string MapSortingField(string field)
	{
		// Translates UI sort names into query-result property names and returns unmatched names
		// unchanged. For example, "project" becomes "ProjectName", and "Id" stays "Id". The
		// dictionary is built anew on each call.
		return new Dictionary<string, string>
		{
			{ "name", "Name" },
			{ "description", "Description" },
			{ "project", "ProjectName" },
			{ "queue", "QueueName" },
			{ "accessGroup", "AccessGroupName" }
		}.TryGetValue(field, out var value) ? value : field;
	}
}
