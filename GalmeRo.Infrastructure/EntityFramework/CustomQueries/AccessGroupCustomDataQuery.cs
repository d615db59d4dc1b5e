/*
 * Builds a query over the AccessGroup set that turns each row into an
 * AccessGroupCustomQueryResultItem holding its id, name, description and creation and modification
 * times; the feature manager is only passed on to the base.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal sealed class AccessGroupCustomDataQuery : CustomDataQueryBase<AccessGroupCustomQueryResultItem>
{
    public AccessGroupCustomDataQuery(IFeatureManager featureManager) : base(featureManager)
    {
    }

    /// <summary>
    /// The Select projection lets EF Core read just these five columns through the inherited
    /// _dbContext instead of loading whole entities.
    /// </summary>
    protected override IQueryable<AccessGroupCustomQueryResultItem> QueryInternal()
        => _dbContext.Set<AccessGroup>().Where(item => item != null).Select(item =>
            new AccessGroupCustomQueryResultItem
            {
                Id = item.Id,
                Name = item.Name,
                Description = item.Description,
                CreatedOn = item.CreatedOn,
                ModifiedOn = item.ModifiedOn,
            });
}
