/*
 * Outcome of a failed login: lockout flag plus a message.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Auth;

public record HandleFailedLoginAttemptResult(bool IsLockedOut = false, string Message = "");
