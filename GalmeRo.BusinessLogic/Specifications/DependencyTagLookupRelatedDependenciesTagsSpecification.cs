/*
 * Keeps tags that have a DependenciesTags link row pointing at the given dependency. When the id
 * is null, the short-circuit keeps every tag, so the filter can be applied even when no dependency
 * is given.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Specifications
{
    internal class DependencyTagLookupRelatedDependenciesTagsSpecification : FilterSpecification<DependencyTag>
    {
        private readonly long? _dependencyId;

        public DependencyTagLookupRelatedDependenciesTagsSpecification(long? dependencyId)
        {
            _dependencyId = dependencyId;
        }

        public override Expression<Func<DependencyTag, bool>> ToExpression()
        {
            return item =>
                _dependencyId == null ||
                item.DependenciesTags.Any(p => p.DependencyId == _dependencyId);
        }
    }
}
