/*
 * Free-text search over audit rows. The term is wrapped in % wildcards, and a row passes if any of
 * Comment, User, Section, DomainUserName or NameOfDomain is non-null and matches through EF Core
 * LIKE. Because LIKE runs on the database, whether it ignores case depends on the column collation
 * there.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications
{
    public sealed class AuditListSearchTermFilterSpecification : FilterSpecification<AuditCustomQueryResultItem>
    {
        private readonly string _searchTerm;

        public AuditListSearchTermFilterSpecification(string searchTerm)
        {
            _searchTerm = searchTerm;
        }

        public override Expression<Func<AuditCustomQueryResultItem, bool>> ToExpression()
        {
            // A term "login" becomes "%login%", so a match anywhere inside a column is enough.
            var searchPattern = "%" + _searchTerm + "%";

            return auditItem =>
                (auditItem.Comment != null && EF.Functions.Like(auditItem.Comment, searchPattern) ||
                 auditItem.User != null && EF.Functions.Like(auditItem.User, searchPattern) ||
                 auditItem.Section != null && EF.Functions.Like(auditItem.Section, searchPattern) ||
                 auditItem.DomainUserName != null && EF.Functions.Like(auditItem.DomainUserName, searchPattern) ||
                 auditItem.NameOfDomain != null && EF.Functions.Like(auditItem.NameOfDomain, searchPattern));
        }
    }
}
