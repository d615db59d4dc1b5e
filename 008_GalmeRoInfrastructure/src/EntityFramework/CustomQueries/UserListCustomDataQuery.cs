using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

/// <summary>
/// Adds nothing to the base query for the user list.
/// </summary>
internal class UserListCustomDataQuery : CustomDataQueryBase<UserListCustomQueryResultItem>
{
    public UserListCustomDataQuery(IFeatureManager featureManager)
        : base(featureManager)
    {
    }
}
