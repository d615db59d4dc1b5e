namespace GalmeRo.Contracts.Models;

/// <summary>
/// The editable fields of a user group, shared by its create and update requests.
/// </summary>
public abstract record UserGroupApiModel
{
    public string Name { get; set; }

    public string Description { get; set; }

    public bool IsActiveDirectoryGroup { get; set; }

    public bool UsePrivateItems { get; set; }
}
