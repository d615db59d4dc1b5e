/*
 * List envelope of user rows, built empty or from a prepared item list.
 */
using GalmeRo.Contracts.Models;

namespace GalmeRo.Contracts.Responses.V2.Users;

public class UserListResponse : ListApiResponseBase<UserListResponseItem>
{
    public UserListResponse()
    {
    }

    public UserListResponse(List<UserListResponseItem> items) : base(items)
    {
    }
}
