/*
 * Keeps agent rows whose AccessGroupId collection holds the id given to the constructor. A row can
 * carry several access group ids, and one matching id is enough for the row to pass.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications.Agents
{
    public sealed class AgentListAccessGroupFilterSpecification
        : FilterSpecification<AgentCustomQueryResultItem>
    {
        private readonly int _id;

        public AgentListAccessGroupFilterSpecification(int id)
        {
            _id = id;
        }

        public override Expression<Func<AgentCustomQueryResultItem, bool>> ToExpression()
        {
            return item => item.AccessGroupId.Any(l => l == _id);
        }
    }
}
