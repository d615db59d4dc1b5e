/*
 * Builds a free-text search over agent rows. The term is wrapped in % wildcards and matched with
 * the Entity Framework Core LIKE function against eight text columns, and a row passes if any one
 * of them matches. The predicate is meant to be translated to SQL by Entity Framework Core rather
 * than run in memory.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using System;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications.Agents
{
    public sealed class AgentListSearchTermFilterSpecification : FilterSpecification<AgentCustomQueryResultItem>
    {
        private readonly string _searchTerm;

        public AgentListSearchTermFilterSpecification(string searchTerm)
        {
            _searchTerm = searchTerm;
        }

        public override Expression<Func<AgentCustomQueryResultItem, bool>> ToExpression()
        {
            // A term "10.0" becomes "%10.0%", which is a substring match, and any % or _ inside
            // the term keeps its LIKE meaning.
            var searchPattern = "%" + _searchTerm + "%";

            // Each null check comes before its LIKE, so a null column is skipped rather than
            // compared. Because && binds tighter than ||, each null-check-and-LIKE pair forms one
            // alternative.
            return auditItem => (auditItem.Comment != null && Microsoft.EntityFrameworkCore.DbFunctionsExtensions.Like(Microsoft.EntityFrameworkCore.EF.Functions, auditItem.Comment, searchPattern) || auditItem.MachineName != null && Microsoft.EntityFrameworkCore.DbFunctionsExtensions.Like(Microsoft.EntityFrameworkCore.EF.Functions, auditItem.MachineName, searchPattern) || auditItem.Name != null && Microsoft.EntityFrameworkCore.DbFunctionsExtensions.Like(Microsoft.EntityFrameworkCore.EF.Functions, auditItem.Name, searchPattern) || auditItem.LocalIp != null && Microsoft.EntityFrameworkCore.DbFunctionsExtensions.Like(Microsoft.EntityFrameworkCore.EF.Functions, auditItem.LocalIp, searchPattern) || auditItem.RemoteIp != null && Microsoft.EntityFrameworkCore.DbFunctionsExtensions.Like(Microsoft.EntityFrameworkCore.EF.Functions, auditItem.RemoteIp, searchPattern) || auditItem.Domain != null && Microsoft.EntityFrameworkCore.DbFunctionsExtensions.Like(Microsoft.EntityFrameworkCore.EF.Functions, auditItem.Domain, searchPattern) || auditItem.Username != null && Microsoft.EntityFrameworkCore.DbFunctionsExtensions.Like(Microsoft.EntityFrameworkCore.EF.Functions, auditItem.Username, searchPattern) || auditItem.AgentVersion != null && Microsoft.EntityFrameworkCore.DbFunctionsExtensions.Like(Microsoft.EntityFrameworkCore.EF.Functions, auditItem.AgentVersion, searchPattern));
        }
    }
}
