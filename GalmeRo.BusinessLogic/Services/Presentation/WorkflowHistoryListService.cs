/*
 * Lists workflow history records from a custom database query, either as one counted page or as a
 * full stream. ListAsync and StreamAsync each hand BuildQuery a query provider supplied by the
 * database factory. BuildQuery narrows the rows with a text where-clause and then a filter
 * expression, and orders them. ListAsync then counts and pages the rows, while StreamAsync yields
 * all of them. Client sort names pass through MapOrder before ordering.
 */
using System.Linq.Expressions;
using AutoMapper;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.Workflows;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters.Workflows;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.ViewModels.Lists;
using GalmeRo.Workflows.Core.Data.CustomQueries;
using Microsoft.EntityFrameworkCore;

namespace GalmeRo.BusinessLogic.Services.Presentation
{
    public sealed class WorkflowHistoryListService : IWorkflowHistoryListService
    {
        private readonly IMasterDatabaseFactory _databaseFactory;
        /// <summary>
        /// Passed to both filter builders, so any time-relative filter conditions are computed from
        /// this provider's clock.
        /// </summary>
        private readonly global::Master.Common.IDateTimeProvider _dateTimeProvider;
        private readonly IMapper _mapper;

        public WorkflowHistoryListService(
            IMasterDatabaseFactory databaseFactory,
            global::Master.Common.IDateTimeProvider dateTimeProvider,
            IMapper mapper)
        {
            _databaseFactory = databaseFactory;
            _dateTimeProvider = dateTimeProvider;
            _mapper = mapper;
        }

        public async Task<ListItemsResult<WorkflowHistoryListItem>> ListAsync(
            WorkflowHistoryListFilter filter,
            ListSortingModel[] sorters,
            int skip,
            int take)
        {
            return await _databaseFactory.RunCustomQueryAsync<WorkflowHistoryCustomQueryResultItem, ListItemsResult<WorkflowHistoryListItem>>(
                async queryProvider =>
                {
                    var query = BuildQuery(filter, sorters, queryProvider);

                    // The count is taken before Skip/Take, so it is the total number of matches
                    // rather than the page size. For example, with 120 matches, skip 100 and take
                    // 50 return 20 items and a count of 120.
                    var count = await query.CountAsync();
                    var items = await query.Skip(skip).Take(take).ToListAsync();

                    return new ListItemsResult<WorkflowHistoryListItem>(items.Select(x => _mapper.Map<WorkflowHistoryListItem>(x)).ToList(), count);
                });
        }

        public IAsyncEnumerable<WorkflowHistoryListItem> StreamAsync(
            WorkflowHistoryListFilter filter,
            ListSortingModel[] sorters)
        {
            // No paging is applied here, so every filtered row is yielded in the sorted order and
            // mapped to a list item as it arrives.
            return _databaseFactory.StreamCustomQueryAsync<WorkflowHistoryCustomQueryResultItem, WorkflowHistoryListItem>(
                queryProvider => BuildQuery(filter, sorters, queryProvider)
                    .Select(x => _mapper.Map<WorkflowHistoryListItem>(x))
                    .AsAsyncEnumerable());
        }

        private IQueryable<WorkflowHistoryCustomQueryResultItem> BuildQuery(
           WorkflowHistoryListFilter filter, ListSortingModel[] sorters,
           Common.Infrastructure.CustomQueries.ICustomDataQueryProvider<WorkflowHistoryCustomQueryResultItem> queryProvider)
        {
            var query = queryProvider.Query();

            var customFilterWhereStatement = WorkflowHistoryListExpressionTextBuilder.GetCustomFilterString(filter, _dateTimeProvider);
            // The string-based Where overload is used only when the builder returns text, so an
            // empty result adds no condition.
            if (!string.IsNullOrEmpty(customFilterWhereStatement))
                query = query.Where(customFilterWhereStatement);

            // Chained Where calls combine as AND, so a row must satisfy both the text clause and
            // this expression.
            query = query.Where(filter.ToExpression(_dateTimeProvider));

            // Null or empty sorters fall back to newest StartTime first.
            if (sorters == null || sorters.Length == 0)
            {
                query = query.OrderByDescending(x => x.StartTime);
            }
            else
            {
                query = query.OrderBy(sorters.ToOrdering(MapOrder));
            }

            return query;
        }

        private string MapOrder(string incomingName)
        {
            // Matching ignores case through ToLower, so "Status" maps to Status, and any unknown
            // name such as "foo" sorts by Id.
            return incomingName.ToLower() switch
            {
                "message" => nameof(WorkflowHistoryCustomQueryResultItem.Comment),
                "starttype" => nameof(WorkflowHistoryCustomQueryResultItem.StartType),
                "workflowname" => nameof(WorkflowHistoryCustomQueryResultItem.WorkflowSchemaName),
                "status" => nameof(WorkflowHistoryCustomQueryResultItem.Status),
                "endtime" => nameof(WorkflowHistoryCustomQueryResultItem.EndTime),
                _ => nameof(WorkflowHistoryCustomQueryResultItem.Id)
            };
        }
    }
}
