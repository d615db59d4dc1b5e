/*
 * Exposes the registered authentication strategies and lookups over them: active ones, with an
 * optional credentials-required filter, active auto-logon ones, and a single one by method.
 */
using GalmeRo.Common.Enums;

namespace GalmeRo.UserAuthentication.Core;

public interface IAuthenticationMethodManager
{
    IReadOnlyList<IAuthenticationStrategy> Strategies { get; }

    Task<IReadOnlyList<IAuthenticationStrategy>> GetActiveStrategiesAsync(bool? requiresCredentials = null);
    Task<IReadOnlyList<IAuthenticationStrategy>> GetActiveAutoLogonStrategiesAsync();
    Task<IAuthenticationStrategy> GetStrategyAsync(AuthenticationMethod method);
}
