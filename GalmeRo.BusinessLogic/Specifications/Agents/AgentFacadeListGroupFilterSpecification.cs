/*
 * Keeps agent facade rows whose access group is present and has the id given to the constructor;
 * rows without an access group never match.
 */
using System;
using System.Linq.Expressions;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.Agents;

public sealed class AgentFacadeListGroupFilterSpecification : FilterSpecification<AgentFacadeCustomQueryResultItem> {
    private readonly int _groupId;

    public AgentFacadeListGroupFilterSpecification(int groupId) {
        _groupId = groupId;
    }

    public override Expression<Func<AgentFacadeCustomQueryResultItem, bool>> ToExpression() {
        return item => item.AccessGroup != null && item.AccessGroup.Id == _groupId;
    }
}
