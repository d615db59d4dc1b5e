/*
 * Outcome of a password change as one of four sealed nested records; the failed and forbidden
 * cases carry the IdentityResult so callers can read its errors.
 */
using Microsoft.AspNetCore.Identity;

namespace GalmeRo.Common.ViewModels.Lists;

public abstract record ChangeUserPasswordResult
{
    public sealed record UserNotFound() : ChangeUserPasswordResult;

    public sealed record OperationFailed(IdentityResult Result) : ChangeUserPasswordResult;

    public sealed record OperationForbidden(IdentityResult Result) : ChangeUserPasswordResult;

    public sealed record PasswordChanged() : ChangeUserPasswordResult;
}
