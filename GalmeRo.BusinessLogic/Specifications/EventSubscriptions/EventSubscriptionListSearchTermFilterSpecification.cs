/*
 * Free-text search over event subscription rows. The term, wrapped as %term%, is matched with
 * EF.Functions.Like against name, description and event message type name, each guarded against
 * null, and one match is enough. Example: the term Work matches the message type name
 * WorkStateChangedMessage.
 */
using System;
using System.Linq.Expressions;

using Microsoft.EntityFrameworkCore;

using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.EventSubscriptions;

public sealed class EventSubscriptionListSearchTermFilterSpecification : FilterSpecification<EventSubscriptionCustomQueryResultItem>
{
    private readonly string _searchTerm;

    public EventSubscriptionListSearchTermFilterSpecification(string searchTerm)
    {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<EventSubscriptionCustomQueryResultItem, bool>> ToExpression()
    {
        string pattern = $"%{_searchTerm}%";

        return item =>
            (item.Name != null && EF.Functions.Like(item.Name, pattern)) ||
            (item.Description != null && EF.Functions.Like(item.Description, pattern)) ||
            (item.EventMessageTypeName != null && EF.Functions.Like(item.EventMessageTypeName, pattern));
    }
}
