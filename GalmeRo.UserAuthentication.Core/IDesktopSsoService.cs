/*
 * Declares helpers that classify a return URL and generate an auth code for a user id.
 */
namespace GalmeRo.UserAuthentication.Core;

public interface IDesktopSsoService
{
    bool IsDesktopSsoRedirect(string returnUrl);
    string GenerateAuthCode(string userId);
}
