using System;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.Logging;
using GalmeRo.Infrastructure.UserAuth;
using GalmeRo.UserAuthentication.Core;

namespace GalmeRo.UserAuthentication;

/// <summary>
/// Service handling Desktop SSO authorization code exchange flow for custom protocol redirection.
/// </summary>
public sealed class DesktopSsoService : IDesktopSsoService
{
    /// <summary>
    /// Desktop client custom URL scheme prefix.
    /// </summary>
    private const string SchemePrefix = "evvivio-";

    /// <summary>
    /// Purpose identifier for protecting authorization codes.
    /// </summary>
    private const string ProtectorPurpose = "DesktopSso.AuthorizationCode";

    /// <summary>
    /// Default lifetime of generated tokens in seconds if no configuration is present.
    /// </summary>
    private const int DefaultLifetimeSeconds = 60;

    /// <summary>
    /// Redirect page in Blazor that handles the custom URL scheme.
    /// </summary>
    public const string CallbackPage = "./DesktopCallback";

    /// <summary>
    /// DataProtection provider used for encryption/decryption of tokens.
    /// </summary>
    private readonly IDataProtectionProvider _dataProtectionProvider;

    /// <summary>
    /// Application security configurations.
    /// </summary>
    private readonly SecurityConfiguration _securityConfiguration;

    /// <summary>
    /// Logger instance for logging Desktop SSO operations.
    /// </summary>
    private readonly ILogger<DesktopSsoService> _logger;

    /// <summary>
    /// Creates an instance of <see cref=" DesktopSsoService"/>
    /// </summary>
    public DesktopSsoService(
        IDataProtectionProvider dataProtectionProvider,
        SecurityConfiguration securityConfiguration,
        ILogger<DesktopSsoService> logger)
    {
        _dataProtectionProvider = dataProtectionProvider;
        _securityConfiguration = securityConfiguration;
        _logger = logger;
    }

    /// <inheritdoc />
    public bool IsDesktopSsoRedirect(string returnUrl)
    {
        // Only absolute URIs whose scheme starts with the desktop prefix, compared without regard
        // to case, count as desktop redirects. Relative return URLs never match.
        return Uri.TryCreate(returnUrl, UriKind.Absolute, out var uri)
            && uri.Scheme.StartsWith(SchemePrefix, StringComparison.OrdinalIgnoreCase);
    }

    /// <inheritdoc />
    public string GenerateAuthCode(string userId)
    {
        // A configured lifetime of zero or less falls back to 60 seconds.
        var lifetime = _securityConfiguration.AuthorizationCodeLifetimeSeconds > 0
            ? _securityConfiguration.AuthorizationCodeLifetimeSeconds
            : DefaultLifetimeSeconds;

        // The purpose string isolates these codes, so a payload protected under any other purpose
        // will not unprotect here and the reverse.
        var protector = _dataProtectionProvider
            .CreateProtector(ProtectorPurpose)
            .ToTimeLimitedDataProtector();

        // The expiry is embedded in the protected payload, so unprotecting after the lifetime
        // fails. Nothing here stops a code from being reused within that window.
        var code = protector.Protect(userId, TimeSpan.FromSeconds(lifetime));

        _logger.LogInformation(
            "Authorization code created for desktop callback, user: {UserId}", userId);

        return code;
    }
}
