/*
 * Declares sign-in for a user and request, returning ASP.NET Core Identity's SignInResult, plus a
 * separate hook for handling a successful login.
 */
using Microsoft.AspNetCore.Identity;
using GalmeRo.BusinessLogic.Abstractions.Auth;
using GalmeRo.Common.UserAuth;

namespace GalmeRo.UserAuthentication.Core;

public interface IMasterSignInManager
{
    Task<SignInResult> SignInAsync(MasterAppUser user, AuthenticationContext context, bool requiresCredentials);
    Task HandleSuccessfulLoginAsync(MasterAppUser user, AuthenticationContext context);
}
