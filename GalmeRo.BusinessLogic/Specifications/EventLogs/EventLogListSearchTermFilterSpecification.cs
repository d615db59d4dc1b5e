/*
 * Free-text search over event logs. The term is matched with EF.Functions.Like against the
 * internal message name, the custom event type's name and display name, the error text and the
 * related entity type, and a match in any one of them is enough.
 */
using System;
using System.Linq.Expressions;

using Microsoft.EntityFrameworkCore;

using GalmeRo.EventHandling.Core.Data.Models;

namespace GalmeRo.BusinessLogic.Specifications.EventLogs;

public sealed class EventLogListSearchTermFilterSpecification : FilterSpecification<EventLog>
{
    private readonly string _searchTerm;

    public EventLogListSearchTermFilterSpecification(string searchTerm)
    {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<EventLog, bool>> ToExpression()
    {
        // The term is wrapped in % on both sides to match anywhere in the text, e.g. the term fail
        // gives %fail%, so an Error of Job failed matches.
        string pattern = $"%{_searchTerm}%";

        return item =>
            (item.InternalEventMessageName != null && EF.Functions.Like(item.InternalEventMessageName, pattern)) ||
            (item.CustomEventType != null && EF.Functions.Like(item.CustomEventType.Name, pattern)) ||
            (item.CustomEventType != null && EF.Functions.Like(item.CustomEventType.DisplayName, pattern)) ||
            (item.Error != null && EF.Functions.Like(item.Error, pattern)) ||
            (item.RelatedEntityType != null && EF.Functions.Like(item.RelatedEntityType, pattern));
    }
}
