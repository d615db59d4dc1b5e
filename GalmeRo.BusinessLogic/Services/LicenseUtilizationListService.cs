/*
 * Lists license-utilization records with filtering and sorting, either as one page plus a total
 * count or as an asynchronous stream. ListAsync and StreamAsync both run inside a query provider
 * handed out by the database factory. Both share BuildQuery, which applies a text filter, then an
 * expression filter, then an ordering, before ToListItem maps each row. MapSortingField translates
 * client field names for the ordering, and GetLicenseByUid is a separate single-license lookup.
 */
using System.Linq.Dynamic.Core;
using GalmeRo.BusinessLogic.Abstractions.Services;
using Master.Common;
using GalmeRo.BusinessLogic.Specifications.LicenseUtilization;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Specifications;

namespace GalmeRo.BusinessLogic.Services
{
    public class LicenseUtilizationListService : ILicenseUtilizationListService
    {
        private readonly IMasterDatabaseFactory _databaseFactory;
        /// <summary>
        /// Passed to both filter builders in BuildQuery.
        /// </summary>
        private readonly IDateTimeProvider _dateTimeProvider;

        public LicenseUtilizationListService(
            IDateTimeProvider dateTimeProvider,
            IMasterDatabaseFactory databaseFactory)
        {
            _dateTimeProvider = dateTimeProvider;
            _databaseFactory = databaseFactory;
        }

        public async Task<ListItemsResult<LicenseUtilizationListItem>> ListAsync(LicenseUtilizationListFilter filter, ListSortingModel[] sorters, int clientTimeZoneOffset, int skip, int take)
        {
            return await _databaseFactory
                .RunCustomQueryAsync<LicenseUtilizationCustomQueryResultItem, ListItemsResult<LicenseUtilizationListItem>>(
                    async queryProvider =>
                    {
                        var query = BuildQuery(filter, sorters, clientTimeZoneOffset, queryProvider);
                        // Page and count come from the same built query, so totalCount ignores
                        // skip and take: with 45 matches, skip 20 and take 10 return rows 21 to 30
                        // and a count of 45. The two statements run as separate queries, one after
                        // the other.
                        var records = await query.Skip(skip).Take(take).ToListAsync();
                        var totalCount = await query.CountAsync();

                        return new ListItemsResult<LicenseUtilizationListItem>(records.Select(ToListItem).ToList(), totalCount);
                    });
        }


        public IAsyncEnumerable<LicenseUtilizationListItem> StreamAsync(LicenseUtilizationListFilter filter, ListSortingModel[] sorters, int clientTimeZoneOffset)
        {
            // Unlike ListAsync, nothing is paged or counted here, and rows are mapped as the
            // sequence is enumerated.
            return _databaseFactory
                .StreamCustomQueryAsync<LicenseUtilizationCustomQueryResultItem, LicenseUtilizationListItem>(queryProvider =>
                    BuildQuery(filter, sorters, clientTimeZoneOffset, queryProvider)
                        .Select(x => ToListItem(x))
                        .AsAsyncEnumerable());
        }


        private IQueryable<LicenseUtilizationCustomQueryResultItem> BuildQuery(LicenseUtilizationListFilter filter, ListSortingModel[] sorters, int clientTimeZoneOffset,
            ICustomDataQueryProvider<LicenseUtilizationCustomQueryResultItem> queryProvider)
        {
            var query = queryProvider.Query();

            // The text filter is applied through System.Linq.Dynamic.Core's string-based Where,
            // and only when it is non-empty.
            var customFilter = ExpressionTextBuilder.GetCustomFilterString(filter, _dateTimeProvider, clientTimeZoneOffset);
            if (!string.IsNullOrEmpty(customFilter))
            {
                query = query.Where(customFilter);
            }

            query = query.Where(filter.ToExpression(_dateTimeProvider));

            // Without sorters the rows are ordered by Id, so Skip and Take in ListAsync see a
            // fixed order.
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

        private static LicenseUtilizationListItem ToListItem(LicenseUtilizationCustomQueryResultItem license)
        {
            // RobotLicense must be set on the row, or reading its Name throws a
            // NullReferenceException.
            return new LicenseUtilizationListItem
            {
                Id = license.Id,
                LicenseUID = license.LicenseUid,
                LicenseName = license.RobotLicense.Name,
                UserID = license.UserId,               
                UtilizeStartTime = license.UtilizeStartTime,
                UtilizeEndTime = license.UtilizeEndTime,
                LicenseRequester = license.LicenseRequester,
                WorkDefentionName = license.WorkDefentionName,
            };
        }

        private string MapSortingField(string field)
        {
            // Keys are matched case-sensitively, and names outside the map or empty ones come back
            // unchanged, so "licenseRequester" is used as given while "userID" becomes UserId.
            var mapping = new Dictionary<string, string>
            {
                {"id", nameof(LicenseUtilizationCustomQueryResultItem.Id)},
                {"robotLicense", "LicenseUID"},
                {"task", nameof(LicenseUtilizationCustomQueryResultItem.WorkDefentionName)},
                {"userID", nameof(LicenseUtilizationCustomQueryResultItem.UserId)},
                {"utilizeStartTime", nameof(LicenseUtilizationCustomQueryResultItem.UtilizeStartTime)},
                {"utilizeEndTime", nameof(LicenseUtilizationCustomQueryResultItem.UtilizeEndTime)},
            };

            if (string.IsNullOrEmpty(field) || !mapping.TryGetValue(field, out var mappedField))
            {
                return field;
            }

            return mappedField;
        }

        public async Task<RobotLicense?> GetLicenseByUid(string licenseUid)
        {
            // Returns the first license with a matching UID, or null when none matches.
            var result = await _databaseFactory.QuerySingleAsync<RobotLicense>(
                async items => await items.FirstOrDefaultAsync(x => x.LicenseUid == licenseUid));

            return result;
        }
    }
}
