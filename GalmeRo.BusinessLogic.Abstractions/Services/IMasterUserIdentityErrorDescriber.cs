/*
 * Declares factories for ASP.NET Core IdentityError values, two of them parameterised by role name
 * or history length.
 */
using Microsoft.AspNetCore.Identity;
using GalmeRo.Common.Attributes;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

[MasterService]
public interface IMasterUserIdentityErrorDescriber
{
    IdentityError UserNotFound();

    IdentityError RoleNotFound(string roleName);

    IdentityError PasswordFoundInHistory(int historyLength);
}
