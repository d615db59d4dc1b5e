/*
 * Keeps authors linked to at least one version of the given dependency, reached through each
 * author's DependencyVersionsAuthors rows and their DependencyVersion. A null dependency id makes
 * the first test true, so every author passes.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Specifications
{
    internal class DependencyAuthorLookupRelatedDependencyVersionsSpecification : FilterSpecification<DependencyAuthor>
    {
        private readonly long? _dependencyId;

        public DependencyAuthorLookupRelatedDependencyVersionsSpecification(long? dependencyId)
        {
            _dependencyId = dependencyId;
        }

        public override Expression<Func<DependencyAuthor, bool>> ToExpression()
        {
            return item =>
                _dependencyId == null ||
                item.DependencyVersionsAuthors.Any(p => p.DependencyVersion.DependencyId == _dependencyId);
        }
    }
}
