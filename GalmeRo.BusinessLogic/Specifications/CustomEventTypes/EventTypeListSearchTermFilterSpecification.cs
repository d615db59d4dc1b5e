/*
 * Matches event types whose name, display name, description or access group name contains the
 * search term, using an EF Core LIKE on each field joined by OR.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.EventHandling.Core.Data.Models;

namespace GalmeRo.BusinessLogic.Specifications.CustomEventTypes;

public sealed class EventTypeListSearchTermFilterSpecification : FilterSpecification<CustomEventType>
{
    private readonly string _searchTerm;

    public EventTypeListSearchTermFilterSpecification(string searchTerm)
    {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<CustomEventType, bool>> ToExpression()
    {
        // Wrapping in % gives a substring match: term "pay" becomes "%pay%", which matches
        // "Monthly payment". Each field is null-checked before its LIKE.
        var searchPattern = $"%{_searchTerm}%";
        return item => 
            (item.Name != null && EF.Functions.Like(item.Name, searchPattern)) ||
            (item.DisplayName != null && EF.Functions.Like(item.DisplayName, searchPattern)) ||
            (item.Description != null && EF.Functions.Like(item.Description, searchPattern)) ||
            (item.AccessGroup != null && EF.Functions.Like(item.AccessGroup.Name, searchPattern));
    }
}
