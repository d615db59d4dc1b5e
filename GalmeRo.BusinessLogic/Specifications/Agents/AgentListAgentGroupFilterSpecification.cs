/*
 * Keeps agent rows whose single AgentGroupId equals the constructor's id, unlike the access-group
 * filter, which searches a collection of ids.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using System;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications.Agents
{
    public sealed class AgentListAgentGroupFilterSpecification
        : FilterSpecification<AgentCustomQueryResultItem>
    {
        private readonly int _id;

        public AgentListAgentGroupFilterSpecification(int id)
        {
            _id = id;
        }

        public override Expression<Func<AgentCustomQueryResultItem, bool>> ToExpression()
        {
            return item => item.AgentGroupId == _id;
        }
    }
}
