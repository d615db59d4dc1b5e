/*
 * Projects every UserActivity row of the base class's _dbContext into a
 * UserActivityCustomQueryResultItem carrying only its Id, IdentityUserId and LastActivity. No
 * filter, join or ordering is applied here.
 */
using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal class UserActivityCustomDataQuery : CustomDataQueryBase<UserActivityCustomQueryResultItem>
{
    public UserActivityCustomDataQuery(IFeatureManager featureManager)
        : base(featureManager)
    {
    }

    protected override IQueryable<UserActivityCustomQueryResultItem> QueryInternal()
        => _dbContext
            .Set<UserActivity>()
            .Select(userActivity => new UserActivityCustomQueryResultItem
            {
                Id = userActivity.Id,
                IdentityUserId = userActivity.IdentityUserId,
                LastActivity = userActivity.LastActivity
            });

}
