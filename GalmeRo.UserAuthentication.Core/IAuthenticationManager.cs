/*
 * Declares the entry point that runs one authentication strategy against a request and returns the
 * overall result.
 */
using GalmeRo.BusinessLogic.Abstractions.Auth;
using GalmeRo.UserAuthentication.Core.Models.StepResults;

namespace GalmeRo.UserAuthentication.Core;

public interface IAuthenticationManager
{
    Task<AuthenticationResult> TryAuthenticateAsync(IAuthenticationStrategy strategy, AuthenticationContext context);
}
