using Microsoft.Extensions.Logging;
using GalmeRo.Common.Enums;
using GalmeRo.Infrastructure.UserAuth;
using GalmeRo.UserAuthentication.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GalmeRo.UserAuthentication
{
    public class AuthenticationMethodManager : IAuthenticationMethodManager
    {
        /// <summary>
        /// When ActiveDirectoryOnly is set, these are the only methods allowed.
        /// </summary>
        private static readonly HashSet<AuthenticationMethod> ActiveDirectoryMethods =
        [
            AuthenticationMethod.Ntlm,
            AuthenticationMethod.Kerberos,
            AuthenticationMethod.WindowsAutoLogon
        ];

        private readonly ILogger<AuthenticationMethodManager> _logger;
        private readonly SecurityConfiguration _securityConfiguration;

        public IReadOnlyList<IAuthenticationStrategy> Strategies { get; }

        public AuthenticationMethodManager(
            IEnumerable<IAuthenticationStrategy> strategies,
            SecurityConfiguration securityConfiguration,
            ILogger<AuthenticationMethodManager> logger)
        {
            _logger = logger;
            _securityConfiguration = securityConfiguration;

            // The strategies are copied once at construction, so their order follows the
            // registration order and stays fixed.
            Strategies = strategies.ToList().AsReadOnly();
        }

        public async Task<IReadOnlyList<IAuthenticationStrategy>> GetActiveStrategiesAsync(bool? requiresCredentials = null)
        {
            var active = new List<IAuthenticationStrategy>(Strategies.Count);

            foreach (var strategy in Strategies)
            {
                // A null filter keeps strategies of both kinds. A set filter keeps only strategies
                // whose RequiresCredentials matches it.
                if (requiresCredentials.HasValue && strategy.RequiresCredentials != requiresCredentials.Value)
                {
                    continue;
                }

                // Configuration is checked first, so IsAvailableAsync runs only for permitted
                // methods. Unlike GetStrategyAsync, an exception from it here is not caught.
                if (AuthenticationTypeIsActive(strategy.Method) && await strategy.IsAvailableAsync())
                {
                    active.Add(strategy);
                }
            }

            return active.AsReadOnly();
        }

        public async Task<IReadOnlyList<IAuthenticationStrategy>> GetActiveAutoLogonStrategiesAsync()
        {
            var strategies = await GetActiveStrategiesAsync();
            return strategies.Where(s => s.AutoLogon).ToList().AsReadOnly();
        }

        public async Task<IAuthenticationStrategy> GetStrategyAsync(AuthenticationMethod method)
        {
            // If several strategies share a method, only the first registered one is used.
            var strategy = Strategies.FirstOrDefault(s => s.Method == method);
            if (strategy == null || !AuthenticationTypeIsActive(method))
            {
                return null;
            }

            try
            {
                if (!await strategy.IsAvailableAsync())
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Error AuthenticationMethod {Method} checking", method);
                return null;
            }

            return strategy;
        }

        /// <summary>
        /// Determines whether the specified authentication method is active based on the current security
        /// configuration.
        /// </summary>
        /// <remarks>If the configuration specifies certain authentication types, only those types are
        /// considered active. When default authentication is disabled in the configuration, default authentication
        /// methods are excluded.</remarks>
        /// <param name="authenticationMethod">The authentication method to check for activity. This parameter determines which method's status is
        /// evaluated against the current security configuration.</param>
        /// <returns>true if the specified authentication method is permitted to be used according to the current authentication
        /// settings; otherwise, false.</returns>
        private bool AuthenticationTypeIsActive(AuthenticationMethod authenticationMethod)
        {
            // Check if we exist in allowed types.
            if (_securityConfiguration.ActiveDirectoryOnly && !ActiveDirectoryMethods.Contains(authenticationMethod))
            {
                return false;
            }

            if (authenticationMethod == AuthenticationMethod.Default)
            {
                // If default authentication is disabled, default should not be active
                return !_securityConfiguration.DisableDefaultAuthentication;
            }

            // Not default
            var types = _securityConfiguration.AuthenticationType;

            // A null or empty AuthenticationType list allows every method that is not Default.
            // Default is governed only by DisableDefaultAuthentication and the Active Directory
            // restriction above.
            return types is not { Count: > 0 } || _securityConfiguration.AuthenticationType.Contains(authenticationMethod);
        }
    }
}
