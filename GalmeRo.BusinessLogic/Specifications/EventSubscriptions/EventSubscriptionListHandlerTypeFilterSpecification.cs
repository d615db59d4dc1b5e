/*
 * Filter specification that keeps event subscription rows whose HandlerType equals the handler
 * number mapped from the action type. The constructor maps Action to StartWorkItem and Workflow to
 * StartWorkflow as integers, and any other value throws ArgumentOutOfRangeException there. An
 * unsupported action type therefore fails when the specification is built, not when the query
 * runs.
 */
using System;
using System.Linq.Expressions;

using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.EventHandling.Abstractions.Enums;
using GalmeRo.EventHandling.Contracts.Models;

namespace GalmeRo.BusinessLogic.Specifications.EventSubscriptions;

public sealed class EventSubscriptionListHandlerTypeFilterSpecification : FilterSpecification<EventSubscriptionCustomQueryResultItem>
{
    private readonly int _handlerType;

    public EventSubscriptionListHandlerTypeFilterSpecification(EventHandlerActionTypes handlerType)
    {
        _handlerType = (int)handlerType switch
        {
            (int)EventHandlerActionTypes.Action => (int)EventHandlerTypes.StartWorkItem,
            (int)EventHandlerActionTypes.Workflow => (int)EventHandlerTypes.StartWorkflow,
            _ => throw new ArgumentOutOfRangeException(nameof(handlerType), handlerType, null)
        };
    }

    public override Expression<Func<EventSubscriptionCustomQueryResultItem, bool>> ToExpression()
    {
        return item => item.HandlerType == _handlerType;
    }
}
