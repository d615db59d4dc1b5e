/*
 * Keeps agent facade rows when any entry in their AgentGroups collection has the id given to the
 * constructor; a row with an empty collection never matches.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Specifications.Agents;

public sealed class AgentFacadeListAgentGroupFilterSpecification : FilterSpecification<AgentFacadeCustomQueryResultItem> {
    private readonly int _agentGroupId;

    public AgentFacadeListAgentGroupFilterSpecification(int agentGroupId) {
        _agentGroupId = agentGroupId;
    }

    public override Expression<Func<AgentFacadeCustomQueryResultItem, bool>> ToExpression() {
        return item => item.AgentGroups.Any(a => a.Id == _agentGroupId);
    }
}
