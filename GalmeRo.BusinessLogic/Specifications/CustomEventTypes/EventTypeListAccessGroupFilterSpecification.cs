/*
 * Keeps custom event types whose AccessGroupId equals the long access group id passed to the
 * constructor.
 */
using System;
using System.Linq.Expressions;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.EventHandling.Core.Data.Models;

namespace GalmeRo.BusinessLogic.Specifications.CustomEventTypes;

public sealed class EventTypeListAccessGroupFilterSpecification : FilterSpecification<CustomEventType> {
    private readonly long _accessGroupId;

    public EventTypeListAccessGroupFilterSpecification(long accessGroupId) {
        _accessGroupId = accessGroupId;
    }

    public override Expression<Func<CustomEventType, bool>> ToExpression() {
        return item => item.AccessGroupId == _accessGroupId;
    }
}
