/*
 * Keeps licenses used by at least one DependencyVersion of the given dependency, checked through
 * the license's DependencyVersions collection. With a null id the first test is true and every
 * license passes.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Specifications
{
    internal class DependencyLicenseLookupRelatedDependencyIdSpecification : FilterSpecification<DependencyLicense>
    {
        private readonly long? _dependencyId;

        public DependencyLicenseLookupRelatedDependencyIdSpecification(long? dependencyId)
        {
            _dependencyId = dependencyId;
        }

        public override Expression<Func<DependencyLicense, bool>> ToExpression()
        {
            return item => 
                    _dependencyId == null ||
                    item.DependencyVersions.Any(p => p.DependencyId == _dependencyId);
        }
    }
}
