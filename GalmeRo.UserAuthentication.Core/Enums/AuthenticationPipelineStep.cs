/*
 * Enumerates the authentication pipeline's steps, numbered one to five.
 */
namespace GalmeRo.UserAuthentication.Core.Enums;

public enum AuthenticationPipelineStep
{
    ResolveUser = 1,
    CheckLockOut = 2,
    CheckActiveSession = 3,
    Authenticate = 4,
    SignIn = 5
}
