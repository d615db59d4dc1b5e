using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.EventHandling.Core.Data.Models;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal sealed partial class EventSubscriptionCustomDataQuery
{
    /// <summary>
    /// Lists the subscriptions with their author (left join on the user who created them), access
    /// group and event type: the internal message name, or the custom event type's name.
    /// </summary>
    protected override IQueryable<EventSubscriptionCustomQueryResultItem> QueryInternal() => _dbContext.Set<EventSubscription>()
        .GroupJoin(_dbContext.Set<AspUserViewModel>(),
            subscription => subscription.CreatedBy,
            user => user.UserId,
            (subscription, users) => new { subscription, users })
        .SelectMany(joined => joined.users.DefaultIfEmpty(), (joined, author) => new EventSubscriptionCustomQueryResultItem
        {
            Id = joined.subscription.Id,
            Name = joined.subscription.Name,
            Description = joined.subscription.Description,
            AuthorId = joined.subscription.CreatedBy,
            AuthorName = author.UserName,
            EventMessageTypeName = joined.subscription.InternalEventMessageName ?? joined.subscription.CustomEventType.Name,
            ObservableEntityId = joined.subscription.ObservableEntityId,
            ObservableEntityStatus = joined.subscription.ObservableEntityStatus,
            IsActive = joined.subscription.IsActive,
            HandlerType = (int)joined.subscription.HandlerType,
            ActionEntityId = joined.subscription.ActionEntityId,
            AccessGroupId = joined.subscription.AccessGroupId,
            AccessGroupName = joined.subscription.AccessGroup.Name,
            CreatedOn = joined.subscription.CreatedOn,
            ModifiedOn = joined.subscription.ModifiedOn
        });
}
