/*
 * Serves the MasterAppRole set of the base class's _dbContext unchanged, with no filter, join or
 * projection, as a custom data query.
 */
using Microsoft.FeatureManagement;
using GalmeRo.Common.UserAuth;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal sealed class RoleCustomDataQuery : CustomDataQueryBase<MasterAppRole>
{
    public RoleCustomDataQuery(IFeatureManager featureManager) : base(featureManager)
    {
    }

    protected override IQueryable<MasterAppRole> QueryInternal() => _dbContext.Set<MasterAppRole>();
}
