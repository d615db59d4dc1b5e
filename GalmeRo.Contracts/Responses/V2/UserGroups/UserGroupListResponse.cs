/*
 * List envelope of user groups, built empty or from a prepared item list.
 */
namespace GalmeRo.Contracts.Responses.V2.UserGroups;

public class UserGroupListResponse : ListApiResponseBase<UserGroupListResponseItem>
{
    public UserGroupListResponse()
    {
    }

    public UserGroupListResponse(List<UserGroupListResponseItem> items) : base(items)
    {
    }
}
