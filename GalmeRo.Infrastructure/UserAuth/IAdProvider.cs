/*
 * Contract for Active Directory lookups: whether full user names are required, groups matching a
 * filter, and a group's users.
 */
namespace GalmeRo.Infrastructure.UserAuth;

public interface IAdProvider
{
    public Task<bool> RequireFullAdUserNameAsync();

    public Task<List<string>> GetAdGroupsAsync(string filter);

    public Task<List<string>> GetActiveDirectoryUsersByGroupAsync(string group);
}
