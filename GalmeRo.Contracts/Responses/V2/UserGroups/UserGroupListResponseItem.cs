/*
 * One user group row; the text fields start as empty strings and both member lists start empty, so
 * none of them start as null.
 */
namespace GalmeRo.Contracts.Responses.V2.UserGroups;

public sealed record UserGroupListResponseItem
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
    public string Description { get; set; } = "";
    public bool IsActiveDirectoryGroup { get; set; }
    public List<string> Users { get; set; } = [];
    public List<string> Admins { get; set; } = [];
    public bool UsePrivateItems { get; set; }
}
