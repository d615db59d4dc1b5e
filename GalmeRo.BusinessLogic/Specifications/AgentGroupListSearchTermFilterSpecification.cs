/*
 * Keeps agent groups whose Name contains the search term by building the LIKE pattern %term% and
 * passing it to EF.Functions.Like, which EF Core translates into the database query.
 */
using System;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.ViewModels;

namespace GalmeRo.BusinessLogic.Specifications
{
    public sealed class AgentGroupListSearchTermFilterSpecification : FilterSpecification<AgentGroupListItem>
    {
        private readonly string _searchTerm;

        public AgentGroupListSearchTermFilterSpecification(string searchTerm) =>
            _searchTerm = searchTerm;

        public override Expression<Func<AgentGroupListItem, bool>> ToExpression()
        {
            var searchTermPattern = "%" + _searchTerm + "%";
            return agentGroupItem => EF.Functions.Like(agentGroupItem.Name, searchTermPattern);
        }
    }
}
