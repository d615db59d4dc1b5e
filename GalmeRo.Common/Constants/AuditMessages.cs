/*
 * Builds audit log sentences for login, lockout, token and Active Directory events. Each method
 * puts its arguments into a fixed English sentence. Every string argument goes through
 * EncodedString first, so markup in a login or user agent is stored HTML-encoded rather than raw.
 * Integer counts are inserted as they are.
 */
using System.Text.Encodings.Web;

namespace GalmeRo.Common.Constants;

/// <summary>
/// Each method returns a finished sentence, so nothing needs a later string.Format call. For
/// example, UserLockedOutTemplate("user1", 5) gives: User account "user1" locked out due to "5"
/// attempts to incorrectly enter the password. ChallengeRequiredTemplate is a plain constant that
/// takes no argument.
/// </summary>
public static class AuditMessages
{
        
    /// <summary>
    /// {0} - Email
    /// </summary>
    public static string InvalidLoginTemplate(string login) => $"Invalid login attempt with username/email: '{EncodedString(login)}'";

    /// <summary>
    /// {0} - Email
    /// </summary>
    public static string InvalidLoginPasswordTemplate(string login) => $"Invalid login attempt with username/email: '{EncodedString(login)}'. Incorrect password.";

    /// <summary>
    /// {0} - UserAgent
    /// </summary>
    public static string SuccessLoginTemplate(string userAgent) => $"User successfully logged in. [{EncodedString(userAgent)}]";

    /// <summary>
    /// {0} - UserName
    /// </summary>
    public static string TokenRequestedTemplate(string login) => $"Token was requested by user '{EncodedString(login)}'";

    /// <summary>
    /// {0} - Login
    /// </summary>
    public static string UserIsLockedOutTemplate(string login) => $"Invalid login attempt because user account \"{EncodedString(login)}\" is locked out.";
    
    /// <summary>
    /// {0} - Login
    /// {1} - ADLogin
    /// </summary>
    public static string UserIsLockedOutAdTemplate(string login, string adLogin) =>
        $"Invalid login attempt because user account \"{EncodedString(login)}\" (Active Directory account: \"{EncodedString(adLogin)}\") is locked out.";

    /// <summary>
    /// {0} - Login
    /// {1} - Max failed login attempts
    /// </summary>
    public static string UserLockedOutTemplate(string login, int maxFailedLoginAttempts) => $"User account \"{EncodedString(login)}\" locked out due to \"{maxFailedLoginAttempts}\" attempts to incorrectly enter the password.";
    
    /// <summary>
    /// {0} - Login
    /// {1} - ADLogin
    /// {2} - Max failed login attempts
    /// </summary>
    public static string UserLockedOutAdTemplate(string login, string adLogin, int maxFailedLoginAttempts) => $"User account \"{EncodedString(login)}\" (Active Directory account: {EncodedString(adLogin)}) locked out due to \"{maxFailedLoginAttempts}\" attempts to incorrectly enter the password.";
    
    /// <summary>
    /// {0} - Login
    /// </summary>
    public static string CanNotSignInTemplate(string login) => $"Login prevented due to existing active session for user: \"{EncodedString(login)}\"";
    
    /// <summary>
    /// {0} - AD Login
    /// </summary>
    public static string SuccessfulActiveDirectoryLoginTemplate(string adLogin) =>
        $"Active Directory authentication successful for user: \"{EncodedString(adLogin)}\"";
    
    /// <summary>
    /// {0} - AD Login
    /// </summary>
    public static string FailedActiveDirectoryLoginTemplate(string adLogin) =>
        $"Active Directory authentication failed for user: \"{EncodedString(adLogin)}\"";
    
    /// <summary>
    /// Null or empty input returns an empty string without calling the encoder. Otherwise
    /// HtmlEncoder.Default turns characters such as &lt;, &gt;, &amp; and quotes into entities, so
    /// "a&lt;b" becomes "a&amp;lt;b". It also encodes characters outside Basic Latin.
    /// </summary>
    private static string EncodedString(string value) =>
        !string.IsNullOrEmpty(value) ? HtmlEncoder.Default.Encode(value) : string.Empty;

    // ReSharper disable once UnusedMemberInSuper.Global
    public const string ChallengeRequiredTemplate = "Auto logon";
}
