/*
 * Last activity time for each identity user; IdentityUserId is init-only, while Id and
 * LastActivity stay settable.
 */
namespace GalmeRo.Common.Models.CustomQueryModels;

public class UserActivityCustomQueryResultItem
{
    public long Id { get; set; }

    public string IdentityUserId { get; init; }

    public DateTime LastActivity { get; set; }
}
