/*
 * Keeps agent facade rows whose host is present and has the host id given to the constructor; rows
 * without a host are excluded.
 */
using System;
using System.Linq.Expressions;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.Agents;

public sealed class AgentFacadeListHostFilterSpecification : FilterSpecification<AgentFacadeCustomQueryResultItem> {
    private readonly long _hostId;

    public AgentFacadeListHostFilterSpecification(long hostId) {
        _hostId = hostId;
    }

    public override Expression<Func<AgentFacadeCustomQueryResultItem, bool>> ToExpression() {
        return item => item.Host != null && item.Host.Id == _hostId;
    }
}
