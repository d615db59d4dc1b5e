/*
 * Serves workflow log rows from a custom query, either as one counted page or as a stream. Both
 * paths share BuildQuery, which applies a filter string, a filter expression and the ordering
 * before any paging or mapping.
 */
using AutoMapper;

using Master.Common;

using Microsoft.EntityFrameworkCore;

using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.Workflows;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.Common.ViewModels.Lists;
using GalmeRo.Workflows.Core.Data.CustomQueries;

namespace GalmeRo.BusinessLogic.Services.Presentation;

public class WorkflowLogListService : IWorkflowLogListService
{
	private readonly IMasterDatabaseFactory _databaseFactory;
	private readonly IDateTimeProvider _dateTimeProvider;
	private readonly IMapper _mapper;

	public WorkflowLogListService(
		IMasterDatabaseFactory databaseFactory,
		IDateTimeProvider dateTimeProvider,
		IMapper mapper)
	{
		_databaseFactory = databaseFactory;
		_dateTimeProvider = dateTimeProvider;
		_mapper = mapper;
	}

	public async Task<ListItemsResult<WorkflowLogListItem>> ListAsync(
		GalmeRo.Common.Filters.Models.Filters.Workflows.WorkflowLogListFilter? filter,
		GalmeRo.Common.Filters.Models.Paging.ListSortingModel[] sorters,
		int skip,
		int take)
	{
		return await _databaseFactory.RunCustomQueryAsync<WorkflowLogCustomQueryResultItem, ListItemsResult<WorkflowLogListItem>>(
			queryProvider =>
			{
				// The null-forgiving operator only silences the warning; BuildQuery accepts a null
				// filter.
				var query = BuildQuery(filter!, sorters, queryProvider);

				// The count is taken before Skip and Take, so it gives the filtered total across
				// all pages, not the size of this page.
				var totalCount = query.Count();
				var items = query
					.Skip(skip)
					.Take(take)
					.ToList()
					.Select(x => _mapper.Map<WorkflowLogListItem>(x))
					.ToList();

				// All the work inside the callback is synchronous, so its result is wrapped in a
				// completed task.
				return Task.FromResult(new ListItemsResult<WorkflowLogListItem>(items, totalCount));
			});
	}

	public IAsyncEnumerable<WorkflowLogListItem> StreamAsync(
		GalmeRo.Common.Filters.Models.Filters.Workflows.WorkflowLogListFilter? filter,
		GalmeRo.Common.Filters.Models.Paging.ListSortingModel[] sorters)
	{
		// No count and no paging are applied here; every matching row is yielded in the built
		// order.
		return _databaseFactory.StreamCustomQueryAsync<WorkflowLogCustomQueryResultItem, WorkflowLogListItem>(
			queryProvider => BuildQuery(filter!, sorters, queryProvider)
				.Select(x => _mapper.Map<WorkflowLogListItem>(x))
				.AsAsyncEnumerable());
	}

	private IQueryable<WorkflowLogCustomQueryResultItem> BuildQuery(
		GalmeRo.Common.Filters.Models.Filters.Workflows.WorkflowLogListFilter? filter,
		GalmeRo.Common.Filters.Models.Paging.ListSortingModel[] sorters,
		ICustomDataQueryProvider<WorkflowLogCustomQueryResultItem> queryProvider)
	{
		var query = queryProvider.Query();

		var customFilterString = WorkflowLogListExpressionTextBuilder.GetCustomFilterString(filter, _dateTimeProvider);
		// A null or empty filter string leaves the query unfiltered at this step, while the filter
		// expression below is still applied.
		if (!string.IsNullOrEmpty(customFilterString))
		{
			query = query.Where(customFilterString);
		}

		query = query.Where(filter.ToExpression(_dateTimeProvider));

		// With no sorters, the newest logs come first, ordered by StartTime descending.
		if (sorters == null || sorters.Length == 0)
		{
			query = query.OrderByDescending(x => x.StartTime);
		}
		else
		{
			// Each sorter's field name is passed through MapSortingField before the ordering is
			// built.
			query = query.OrderBy(sorters.ToOrdering(MapSortingField));
		}

		return query;
	}

	private string MapSortingField(string field)
	{
		// Matching is case-insensitive. For example, "WorkflowName" becomes WorkflowSchemaName and
		// "USER" becomes UserId. Any other name is returned unchanged, in its original case.
		return field.ToLower() switch
		{
			"workflowname" => nameof(WorkflowLogCustomQueryResultItem.WorkflowSchemaName),
			"user" => nameof(WorkflowLogCustomQueryResultItem.UserId),
			_ => field
		};
	}
}
