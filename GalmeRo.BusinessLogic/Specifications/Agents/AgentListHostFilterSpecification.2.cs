/*
 * Keeps agent list rows whose HostId equals the long host id given to the constructor.
 */
using System;
using System.Linq.Expressions;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.Agents;

public sealed class AgentListHostFilterSpecification : FilterSpecification<AgentCustomQueryResultItem> {
    private readonly long _hostId;

    public AgentListHostFilterSpecification(long hostId) {
        _hostId = hostId;
    }

    public override Expression<Func<AgentCustomQueryResultItem, bool>> ToExpression() {
        return item => item.HostId == _hostId;
    }
}
