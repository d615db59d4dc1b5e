/*
 * Keeps custom event types whose IsActive flag equals the value given to the constructor, so
 * passing false selects only inactive types.
 */
using System;
using System.Linq.Expressions;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.EventHandling.Abstractions.Enums;
using GalmeRo.EventHandling.Core.Data.Models;

namespace GalmeRo.BusinessLogic.Specifications.CustomEventTypes;

public sealed class EventTypeListIsActiveFilterSpecification : FilterSpecification<CustomEventType> {
    private readonly bool _isActive;

    public EventTypeListIsActiveFilterSpecification(bool isActive) {
        _isActive = isActive;
    }

    public override Expression<Func<CustomEventType, bool>> ToExpression() {
        return item => item.IsActive == _isActive;
    }
}
