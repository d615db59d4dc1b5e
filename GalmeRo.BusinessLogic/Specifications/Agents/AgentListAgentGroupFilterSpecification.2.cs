/*
 * Keeps agent list rows when at least one entry in their AgentGroups collection has the id passed
 * to the constructor; a row with an empty collection never matches.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Specifications.Agents;

public sealed class AgentListAgentGroupFilterSpecification : FilterSpecification<AgentCustomQueryResultItem> {
    private readonly int _agentGroupId;

    public AgentListAgentGroupFilterSpecification(int agentGroupId) {
        _agentGroupId = agentGroupId;
    }

    public override Expression<Func<AgentCustomQueryResultItem, bool>> ToExpression() {
        return item => item.AgentGroups.Any(a => a.Id == _agentGroupId);
    }
}
