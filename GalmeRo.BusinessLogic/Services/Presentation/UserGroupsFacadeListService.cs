/*
 * Lists user groups for display and updates a group's member list. Non-admins see only groups
 * where they are a group admin. BuildQuery holds the visibility rule, the filters and the sorting,
 * and both the paged ListAsync and the unpaged StreamAsync use it. Each result row is built from a
 * projected model plus a dictionary of user names keyed by upper-cased user id.
 * UpdateUserGroupParticipants works out which members to add and remove inside one transaction.
 */
using Master.Common;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.UserGroupsFacade;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Services.Presentation;

public class UserGroupsFacadeListService : IUserGroupsFacadeListService
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IUserReadService _userReadService;
    private readonly IMasterUser _masterUser;

    public UserGroupsFacadeListService(
        IMasterDatabaseFactory databaseFactory,
        IDateTimeProvider dateTimeProvider,
        IUserReadService userReadService,
        IMasterUser masterUser)
    {
        _databaseFactory = databaseFactory;
        _dateTimeProvider = dateTimeProvider;
        _userReadService = userReadService;
        _masterUser = masterUser;
    }

    public async Task<ListItemsResult<UserGroupFacadesListItem>> ListAsync(
        UserGroupsFacadeListFilter filter,
        ListSortingModel[] sorters,
        int clientTimeZoneOffset,
        int skip,
        int take,
        CancellationToken cancellationToken)
    {
        // Loaded before the database query runs. ToDictionary throws if two user ids are the same
        // once upper-cased.
        var users = (await _userReadService.GetAllAsync())
            .ToDictionary(p => p.Id.ToUpper(), p => p.UserName);

        // If the id does not parse, the return value is ignored and currentUserId keeps its
        // default value.
        Guid.TryParse(_masterUser.Id, out var currentUserId);

        return await _databaseFactory.QueryAsync<UserGroup, ListItemsResult<UserGroupFacadesListItem>>(async records =>
        {
            var query = BuildQuery(filter, sorters, clientTimeZoneOffset, currentUserId, records);
            // The count runs on the filtered query before Skip/Take, so it gives the total number
            // of matches, not the size of this page.
            var count = await query.CountAsync(cancellationToken);
            var items = await query
                .Skip(skip)
                .Take(take)
                .ToListAsync(cancellationToken);

            return new ListItemsResult<UserGroupFacadesListItem>(items.Select(p => new UserGroupFacadesListItem(p, users)).ToList(), count);
        });
    }

    public async IAsyncEnumerable<UserGroupFacadesListItem> StreamAsync(
        UserGroupsFacadeListFilter filter,
        ListSortingModel[] sorters,
        int clientTimeZoneOffset)
    {
        var users = (await _userReadService.GetAllAsync())
            .ToDictionary(p => p.Id.ToUpper(), p => p.UserName);

        Guid.TryParse(_masterUser.Id, out var currentUserId);

        // Unlike ListAsync, this applies no Skip/Take and yields rows as the database returns
        // them.
        await foreach (var item in _databaseFactory.StreamQueryAsync<UserGroup, UserGroupFacadesListItem>(query =>
                           BuildQuery(filter, sorters, clientTimeZoneOffset, currentUserId, query)
                               .Select(p => new UserGroupFacadesListItem(p, users))
                               .AsAsyncEnumerable()))
        {
            yield return item;
        }
    }

    public async Task<UserGroup?> GetByIdAsync(long id, CancellationToken cancellationToken)
    {
        return await _databaseFactory.GetByIdAsync<UserGroup>(id, cancellationToken: cancellationToken);
    }

    public async Task UpdateUserGroupParticipants(
        long groupId,
        List<Guid> userIds,
        CancellationToken cancellationToken)
    {
        // Removals, inserts and the commit all run in one transaction, so the membership changes
        // together or not at all.
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            // Delete users that are no longer needed
            var existingUserGroupUsers = await db
                .FindAll<UserGroupUser>(p => p.UserGroupId == groupId)
                .ToListAsync(cancellationToken);

            var existingUserIds = existingUserGroupUsers
                .Select(ugu => ugu.UserId)
                .ToHashSet();

            // A set, so duplicate ids in userIds lead to one insert. An empty list removes every
            // current member.
            var newUserIds = userIds.ToHashSet();

            // Example: existing {A, B} and requested {B, C} removes A, inserts C, and leaves B
            // untouched.
            foreach (var userGroupUser in existingUserGroupUsers
                         .Where(ugu => !newUserIds.Contains(ugu.UserId)))
            {
                db.Remove(userGroupUser);
            }

            // Add users that are new
            foreach (var userId in newUserIds
                         .Where(userId => !existingUserIds.Contains(userId)))
            {
                db.Insert(new UserGroupUser { UserGroupId = groupId, UserId = userId });
            }
            
            await db.CommitAsync(cancellationToken);
        });
    }


    private IQueryable<UserGroupFacadesListItemModel> BuildQuery(
        UserGroupsFacadeListFilter filter,
        ListSortingModel[] sorters,
        int clientTimeZoneOffset,
        Guid currentUserId,
        IQueryable<UserGroup> records)
    {
        // The visibility rule comes first, so the filters and sorting below only ever see groups
        // the caller may view.
        var query = records
            .Where(ug => _masterUser.IsAdmin || ug.UserGroupAdmins.Select(uga => uga.UserId).Contains(currentUserId))
            .Select(p => new UserGroupFacadesListItemModel
            {
                Id = p.Id,
                Name = p.Name,
                Description = p.Description,
                IsActiveDirectoryGroup = p.IsActiveDirectoryGroup,
                UserIds = p.UserGroupUsers.Select(userGroupUser => userGroupUser.UserId.ToString().ToUpper()),
                AdminsIds = p.UserGroupAdmins.Select(userGroupAdmin => userGroupAdmin.UserId.ToString().ToUpper())
            });

        // custom filter
        var customFilter = filter.GetCustomFilterString(_dateTimeProvider, clientTimeZoneOffset);
        // The custom filter string is applied only when it is non-empty. Otherwise the
        // string-based Where is skipped.
        if (!string.IsNullOrEmpty(customFilter))
        {
            query = query.Where(customFilter);
        }

        // default filter
        query = query.Where(filter.ToExpression());

        // sorter
        if (sorters == null || sorters.Length == 0)
        {
            // A default order on Id gives Skip/Take a fixed order, so paging stays consistent when
            // no sorter is given.
            query = query.OrderBy(x => x.Id);
        }
        else
        {
            // Sorters are converted into an ordering over the projected model itself, through the
            // identity selector.
            query = query.OrderBy(sorters.ToOrdering(p => p));
        }

        return query;
    }
}
