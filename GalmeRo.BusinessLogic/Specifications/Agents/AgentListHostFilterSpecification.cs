/*
 * Keeps agent rows whose ComputerId equals the long id given at construction. The host fast filter
 * in AgentListFilterExtensions supplies that id after converting its text value.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using System;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications.Agents
{
    public sealed class AgentListHostFilterSpecification
        : FilterSpecification<AgentCustomQueryResultItem>
    {
        private readonly long _computerId;

        public AgentListHostFilterSpecification(long computerid)
        {
            _computerId = computerid;
        }

        public override Expression<Func<AgentCustomQueryResultItem, bool>> ToExpression()
        {
            return item => item.ComputerId == _computerId;
        }
    }
}
