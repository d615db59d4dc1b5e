/*
 * Keeps custom event types whose Category equals the category given to the constructor, comparing
 * both as int so the match is by the enum's numeric value.
 */
using System;
using System.Linq.Expressions;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.EventHandling.Abstractions.Enums;
using GalmeRo.EventHandling.Core.Data.Models;

namespace GalmeRo.BusinessLogic.Specifications.CustomEventTypes;

public sealed class EventTypeListCategoryFilterSpecification : FilterSpecification<CustomEventType> {
    private readonly EventCategory _category;

    public EventTypeListCategoryFilterSpecification(EventCategory category) {
        _category = category;
    }

    public override Expression<Func<CustomEventType, bool>> ToExpression() {
        return item => (int) item.Category == (int) _category;
    }
}
