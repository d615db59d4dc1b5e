/*
 * Serves the workflow-schema list and edit screens. Paged listing and streaming share one query
 * builder that applies the filter, drops deleted schemas and sorts. Entities are mapped to view
 * models with AutoMapper. Create, update, delete, run and stop are passed to the schema and
 * workflow services. Reads by id, successful starts and stops are written to the audit log.
 * Running or stopping with a token clears the schema's cached cancellation token.
 */
using System.Linq.Expressions;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Filters.Workflows;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels.Lists;
using GalmeRo.BusinessLogic.Abstractions.Cache;
using GalmeRo.BusinessLogic.Abstractions.Models.Workflows;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.Workflows;
using GalmeRo.Infrastructure;
using GalmeRo.Workflows.Activities;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Contracts.Models.Schemas;
using GalmeRo.Workflows.Core.Data.Models;
using GalmeRo.Workflows.Services.Contracts;

namespace GalmeRo.BusinessLogic.Services.Presentation;

public sealed class WorkflowListService : IWorkflowListService
{
	private readonly IMasterDatabaseFactory _databaseFactory;
	private readonly IWorkflowSchemaService _workflowSchemaService;
	private readonly IWorkflowService _workflowService;
	private readonly IAuditHelperService _auditHelperService;
	private readonly IMasterUserCacheService _masterUserCacheService;
	private readonly ActivityDefinitionProvider _activityDefinitionProvider;
	private readonly IMapper _mapper;

	public WorkflowListService(IMasterDatabaseFactory databaseFactory,
		IWorkflowSchemaService workflowSchemaService, IWorkflowService workflowService,
		IAuditHelperService auditHelperService, IMasterUserCacheService masterUserCacheService,
		ActivityDefinitionProvider activityDefinitionProvider, IMapper mapper)
	{
		_databaseFactory = databaseFactory;
		_workflowSchemaService = workflowSchemaService;
		_workflowService = workflowService;
		_auditHelperService = auditHelperService;
		_masterUserCacheService = masterUserCacheService;
		_activityDefinitionProvider = activityDefinitionProvider;
		_mapper = mapper;
	}

	/// <summary>
	/// The count is taken on the filtered query before Skip/Take, so it is the total number of
	/// matches rather than the page size. For example, 45 matches with skip 20 and take 10 return
	/// items 21–30 and a count of 45. Mapping runs in memory after the page is loaded.
	/// </summary>
	public async Task<ListItemsResult<WorkflowListItem>> ListAsync(WorkflowListFilter filter,
		ListSortingModel[] sorters, int skip, int take)
	{
		return await _databaseFactory.QueryAsync<WorkflowSchema, ListItemsResult<WorkflowListItem>>(
			async Task<ListItemsResult<WorkflowListItem>> (query) =>
			{
				query = BuildQuery(filter, sorters, query);
				var count = await query.CountAsync();

				var selected = (await query
						.Skip(skip).Take(take)
						.ToListAsync())
					.Select(x => _mapper.Map<WorkflowListItem>(x))
					.ToList();

				var results = new ListItemsResult<WorkflowListItem>(selected, count);
				return results;
			});
	}

	/// <summary>
	/// Uses the same filtering and ordering as ListAsync but without paging, so every matching
	/// schema is yielded as the stream is enumerated.
	/// </summary>
	public IAsyncEnumerable<WorkflowListItem> StreamAsync(WorkflowListFilter filter, ListSortingModel[] sorters)
	{
		return _databaseFactory.StreamQueryAsync<WorkflowSchema, WorkflowListItem>(query =>
		{
			query = BuildQuery(filter, sorters, query);
			return query
				.Select(x => _mapper.Map<WorkflowListItem>(x))
				.AsAsyncEnumerable();
		});
	}

	/// <summary>
	/// The order matters: the text filter is applied first, then the access-group sync, the deleted
	/// check and the filter's own expression, and sorting comes last so that paging acts on the
	/// filtered, ordered set.
	/// </summary>
	private IQueryable<WorkflowSchema> BuildQuery(WorkflowListFilter filter,
		ListSortingModel[] sorters,
		IQueryable<WorkflowSchema> query)
	{
		var expressionText =
			WorkflowListExpressionTextBuilder.GetCustomFilterString(filter, RuntimeContext.TimeZoneOffset);
		if (!string.IsNullOrEmpty(expressionText))
		{
			// The filter string is applied as a dynamic text predicate and is skipped when the
			// builder returns nothing.
			query = query.Where(expressionText);
		}

		// This changes the filter itself, so it must run before ToExpression for the access-group
		// setting to reach the query.
		filter.UpdateAccessGroupFastFilterFromGlobalFilter();

		query = query
			.Where(x => !x.IsDeleted)
			.Where(filter.ToExpression());

		if (sorters == null || sorters.Length == 0)
		{
			// Ordering by Id when no sorter is given keeps Skip/Take pages stable between calls.
			query = query.OrderBy(x => x.Id);
		}
		else
		{
			// Each sorter field name goes through MapSortingField, so client names can point at
			// navigation properties.
			query = query.OrderBy(sorters.ToOrdering(MapSortingField));
		}

		return query;
	}

	public async Task<List<IdTitlePair>> ListAllWorkflowsAsync(long? accessGroupId = null)
	{
		var models = (await _workflowSchemaService.ListAsync(accessGroupId))
			.OrderBy(x => x.Id)
			.Select(x => new IdTitlePair(x.Id, x.Name))
			.ToList();
		return models;
	}

	public async Task<WorkflowModelEdit?> GetByIdAsync(long workflowSchemaId)
	{
		var schema = await _workflowSchemaService.GetByIdAsync(workflowSchemaId);
		// The audit record uses the loaded schema's name, so the read is logged before the model
		// is mapped and returned.
		await _auditHelperService.AddAuditRecord(LoggableAction.Read,
			Sections.WorkflowSchemaEdit.ToString(), workflowSchemaId,
			$"Workflow schema \"{schema.Name}\" was read");
		return _mapper.Map<WorkflowModelEdit>(schema);
	}

	public async Task<WorkflowModelDelete?> GetBaseInfoByIdAsync(long workflowSchemaId)
	{
		var schema = await _workflowSchemaService.GetBaseInfoByIdAsync(workflowSchemaId);
		await _auditHelperService.AddAuditRecord(LoggableAction.Read,
			Sections.WorkflowSchemaEdit.ToString(), workflowSchemaId,
			$"Workflow schema \"{schema.Name}\" was read");
		return _mapper.Map<WorkflowModelDelete>(schema);
	}

	public async Task<long?> CreateAsync(WorkflowModelNew model)
	{
		var newSchema = _mapper.Map<WorkflowSchemaModelCreate>(model);
		var schemaId = await _workflowSchemaService.CreateAsync(newSchema);
		return schemaId;
	}

	public async Task<long?> CreateEmptyAsync(WorkflowModelNew model)
	{
		var schemaId = await _workflowSchemaService.CreateEmptyAsync(model.Name, model.Description ?? string.Empty, model.AccessGroupId);

		return schemaId;
	}

	public async Task<long> UpdateAsync(WorkflowModelEdit model)
	{
		// A missing activity sequence is taken from the stored schema, so updating only the name
		// or description keeps the existing activities.
		if (model.ActivitySequence == null)
		{
			var detail = await _workflowSchemaService.GetByIdAsync(model.Id);
			model.ActivitySequence = detail.ActivitySequence;
		}

		var newSchema = _mapper.Map<WorkflowSchemaModelUpdate>(model);
		var result = await _workflowSchemaService.UpdateAsync(newSchema);

		return result;
	}

	public async Task DeleteByIdAsync(long workflowSchemaId)
	{
		await _workflowSchemaService.DeleteAsync(workflowSchemaId);
	}

	public async Task RunWorkflowAsync(long workflowSchemaId, WorkflowStartTypes startType,
		List<ActivityParameter> parameters, CancellationToken cancellationToken)
	{
		// The cached cancellation token is removed in the finally block whether the run succeeds
		// or throws. The start is audited only when the run completes without an exception.
		try
		{
			await _workflowService.RunWorkflowAsync(workflowSchemaId, startType, parameters, cancellationToken);
			await _auditHelperService.AddAuditRecord(LoggableAction.Start,
			Sections.WorkflowSchemaEdit.ToString(),
				workflowSchemaId, "Workflow was started successfully");
		}
		finally
		{
			_masterUserCacheService.RemoveWorkflowCancellationToken(workflowSchemaId);
		}
	}

	public async Task ValidateWorkflowStartRequestAsync(long workflowSchemaId, List<ActivityParameter> parameters)
	{
		// Input parameters are checked against the stored schema's activity sequence, not against
		// anything sent by the client.
		var workflowSchema = await _workflowSchemaService.GetByIdAsync(workflowSchemaId);
		_workflowService.ValidateWorkflowInputParameters(workflowSchema.ActivitySequence, parameters);
	}

	/// <summary>
	/// Only "accessGroupName" is renamed, to "AccessGroup.Name". Any other field is returned
	/// unchanged, so "name" stays "name".
	/// </summary>
	private string MapSortingField(string field)
	{
		var dictionary = new Dictionary<string, string>
		{
			{ "accessGroupName", "AccessGroup.Name" }
		};

		return dictionary.TryGetValue(field, out var value)
			? value
			: field;
	}

	public async Task StopWorkflowAsync(long workflowSchemaId, bool cancellationTokenRequired = true)
	{
		// The workflow service is told to stop before the token check. When a token is required
		// but none is cached, KeyNotFoundException is thrown after the stop call has already run,
		// and no audit record is written.
		await _workflowService.StopWorkflowAsync(workflowSchemaId);

		if (cancellationTokenRequired)
		{
			if (
				await _masterUserCacheService.GetWorkflowCancellationTokenAsync(workflowSchemaId) ==
				null)
			{
				throw new KeyNotFoundException();
			}
			// The token is cancelled first and then removed from the cache, so the running
			// workflow receives the cancellation before the cache entry is cleared.
			await _masterUserCacheService.CancelWorkflowRunningAsync(workflowSchemaId);
			_masterUserCacheService.RemoveWorkflowCancellationToken(workflowSchemaId);
		}
		await _auditHelperService.AddAuditRecord(LoggableAction.Start,
		Sections.WorkflowSchemaEdit.ToString(),
			workflowSchemaId, "Workflow was stopped successfully");
	}

	public async Task<bool> CheckIfExistsAsync(long workflowSchemaId)
	{
		// The match is on Id alone.
		return await _databaseFactory.HasAnyAsync<WorkflowSchema>(x =>
			x.Id == workflowSchemaId);
	}

	public async Task<Dictionary<long, string>?> GetDependentSchedulersOfWorkflowAsync(long workflowSchemaId)
	{
		// Each entry maps a scheduler's Id to that same Id as text, so scheduler 7 becomes {7:
		// "7"}.
		var entityTypeSchedulers = await _databaseFactory.QueryAsync<Scheduler, Dictionary<long, string>>(
			async (items) => await items.Where(i => i.WorkflowSchemaId == workflowSchemaId)
				.ToDictionaryAsync(k => k.Id, v => v.Id.ToString())
		);

		// No linked schedulers gives null rather than an empty dictionary.
		return entityTypeSchedulers.Any() ? entityTypeSchedulers : null;
	}

	public async Task<List<ActivityDefinition>> ListActivityDefinitionsAsync()
	{
		// The provider call is synchronous and Task.FromResult only wraps its result. The feature
		// check's result is passed in and decides which activity definitions are listed.
		return await Task.FromResult(_activityDefinitionProvider.ListActivityDefinitions(MasterFeatureManager.IsWorkflowCustomActivity()));
	}
}
