/*
 * Keeps agent list query rows whose AccessGroupId equals the access group id passed to the
 * constructor, for use alone or combined with other filter specifications.
 */
using System;
using System.Linq.Expressions;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Specifications.Agents;

public sealed class AgentListAccessGroupFilterSpecification : FilterSpecification<AgentCustomQueryResultItem> {
    private readonly int _accessGroupId;

    public AgentListAccessGroupFilterSpecification(int accessGroupId) {
        _accessGroupId = accessGroupId;
    }

    public override Expression<Func<AgentCustomQueryResultItem, bool>> ToExpression() {
        return item => item.AccessGroupId == _accessGroupId;
    }
}
