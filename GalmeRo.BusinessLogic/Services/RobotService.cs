/*
 * Lists, streams and counts robot license records for a grid. ListAsync and StreamAsync both load
 * every user and work definition first. They then build the same filtered, sorted query through
 * BuildQuery and wrap each row in a RobotListItem together with those two lookup lists. Unless the
 * boolean flag is true or the filter holds a license-status custom filter, both return only
 * records whose status is RequestedLicense.
 */
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.Robot;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;
using EVVIVIO.Utilities.QLicenseCore;

namespace GalmeRo.BusinessLogic.Services;

public sealed class RobotService(
    IMasterDatabaseFactory databaseFactory)
    : IRobotService
{
    public async Task<ListItemsResult<RobotListItem>> ListAsync(bool value, RobotListFilter filter,
        ListSortingModel[] sorters, int skip, int take)
    {

        var result = await databaseFactory.RunCustomQueryAsync<
            RobotLicenseCustomQueryResultItem,
            ListItemsResult<RobotListItem>
        >(async queryProvider =>
        {
            // Users and work definitions are read in full on each call and handed to every
            // RobotListItem built from this page.
            var users = await databaseFactory.RunCustomQueryAsync<
                AspNetUserCustomQueryResultItem,
                List<AspNetUserCustomQueryResultItem>>(
                async queryProvider => await queryProvider.Query().ToListAsync(), 
                null);

            var tasks = await databaseFactory.QueryAsync<WorkDefinition, List<WorkDefinition>>(
                tasks => tasks.ToListAsync(),
                QueryInclude<WorkDefinition>.Empty(),
                null);


            var robotList = BuildQuery(filter, sorters, queryProvider);

            var filterItem = filter.CustomFilters
                .Find(x => x.FilterElement == FilterElements.LicenseStatus);

            // A true flag or a license-status custom filter returns the whole filtered set.
            // Otherwise the else path keeps only requested licenses.
            if (value || filterItem != null)
            {
                // With skip 20 and take 10, this reads rows 21 to 30 of the ordered query.
                var records = await robotList.Skip(skip).Take(take).ToListAsync();
                // The count runs on the unpaged query, so the total covers every matching row and
                // not just the returned page.
                var total = await robotList.CountAsync();

                return new ListItemsResult<RobotListItem>(
                    records.Select(x => new RobotListItem(x, tasks, users)).ToList(),
                    total);
            }

            var filtered = robotList.Where(x => x.LicenseStatus == LicenseStatus.RequestedLicense);

            var requestedRecords = await filtered.Skip(skip).Take(take).ToListAsync();
            var requestedTotal = await filtered.CountAsync();

            return new ListItemsResult<RobotListItem>(
                requestedRecords.Select(x => new RobotListItem(x, tasks, users)).ToList(),
                requestedTotal);
        }, null);

        return result;
    }

    public async IAsyncEnumerable<RobotListItem> StreamAsync(
        bool value,
        RobotListFilter filter,
        ListSortingModel[] sorters)
    {
        var users = await databaseFactory.RunCustomQueryAsync<
            AspNetUserCustomQueryResultItem,
            List<AspNetUserCustomQueryResultItem>>(
            async queryProvider => await queryProvider.Query().ToListAsync(),
            null);

        var tasks = await databaseFactory.QueryAsync<WorkDefinition, List<WorkDefinition>>(
            tasks => tasks.ToListAsync(),
            QueryInclude<WorkDefinition>.Empty(),
            null);

        // Rows are read one at a time as the caller enumerates. The same RequestedLicense rule as
        // ListAsync is applied inside the provider callback before the query runs.
        var stream = databaseFactory.StreamCustomQueryAsync<RobotLicenseCustomQueryResultItem, RobotLicenseCustomQueryResultItem>(
            queryProvider =>
            {
                var query = BuildQuery(filter, sorters, queryProvider);
                var filterItem = filter.CustomFilters
                    .Find(x => x.FilterElement == FilterElements.LicenseStatus);

                if (!value && filterItem == null)
                {
                    query = query.Where(x => x.LicenseStatus == LicenseStatus.RequestedLicense);
                }

                return query.AsAsyncEnumerable();
            }, null);

        await foreach (var item in stream)
        {
            yield return new RobotListItem(item, tasks, users);
        }
    }

    /// <summary>
    /// The predicate is always true, so every RobotLicense row is counted and no filter applies.
    /// </summary>
    public async Task<int> GetCountAsync() =>
        await databaseFactory.CountAsync<RobotLicense>(r => true, null);

    private IQueryable<RobotLicenseCustomQueryResultItem> BuildQuery(
        RobotListFilter filter,
        ListSortingModel[]? sorters,
        ICustomDataQueryProvider<RobotLicenseCustomQueryResultItem> queryProvider)
    {
        IQueryable<RobotLicenseCustomQueryResultItem> robotListBase = queryProvider.Query();

        // The text filter is built with the runtime time zone offset. It is passed to the Dynamic
        // LINQ string overload of Where only when it is non-empty.
        var customFilterString =
            RobotListExpressionTextBuilder.GetCustomFilterString(filter, RuntimeContext.TimeZoneOffset);

        if (!string.IsNullOrEmpty(customFilterString))
            robotListBase = robotListBase.Where(customFilterString);

        // The filter's own expression is added after the text filter, and both conditions must
        // hold.
        robotListBase = robotListBase.Where(filter.ToExpression());

        // With no sorters, ordering by Id gives Skip and Take a defined order to page over.
        if (sorters == null || sorters.Length == 0)
            robotListBase = robotListBase.OrderBy(x => x.Id);
        else
            robotListBase = robotListBase.OrderBy(sorters.ToOrdering(MapSortingField));

        return robotListBase;
    }

    /// <summary>
    /// Turns a client sort field name into the property path used for dynamic ordering. For
    /// example, "accessGroup" becomes "AccessGroup.Name" and "name" becomes "Name".
    /// </summary>
    private string MapSortingField(string field)
    {
        var map = new Dictionary<string, string>
        {
            ["expirationDateStart"] = "ExpirationDateStart",
            ["expirationDateEnd"] = "ExpirationDateEnd",
            ["name"] = "Name",
            ["licenseStatus"] = "LicenseStatus",
            ["licenseType"] = "LicenseType",
            ["isFree"] = "IsFree",
            ["accessGroup"] = "AccessGroup.Name",
        };

        // Empty names and names missing from the map come back unchanged, so "Id" stays "Id".
        return string.IsNullOrEmpty(field) || !map.TryGetValue(field, out var mapped)
            ? field
            : mapped;
    }
}
