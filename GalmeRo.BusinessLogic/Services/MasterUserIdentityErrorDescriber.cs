/*
 * Builds IdentityError values for failures of the user services. Each method returns a new error
 * whose Code is the method's own name and whose Description is English text.
 */
using Microsoft.AspNetCore.Identity;
using GalmeRo.BusinessLogic.Abstractions.Services;

namespace GalmeRo.BusinessLogic.Services;

/// <summary>
/// Identity errors of the user services that the standard IdentityErrorDescriber does not offer.
/// </summary>
public class MasterUserIdentityErrorDescriber : IMasterUserIdentityErrorDescriber
{
    public IdentityError UserNotFound() => new()
    {
        Code = nameof(UserNotFound),
        Description = "User not found."
    };

    public IdentityError RoleNotFound(string roleName) => new()
    {
        Code = nameof(RoleNotFound),
        Description = $"Role '{roleName}' not found."
    };

    /// <summary>
    /// historyLength only appears in the text; for example, 5 gives "the last 5 passwords".
    /// </summary>
    public IdentityError PasswordFoundInHistory(int historyLength) => new()
    {
        Code = nameof(PasswordFoundInHistory),
        Description = $"The password must differ from the last {historyLength} passwords."
    };
}
