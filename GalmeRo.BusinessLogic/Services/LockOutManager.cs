using Master.Common;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Options;
using GalmeRo.BusinessLogic.Abstractions.Auth;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.UserAuth;

namespace GalmeRo.BusinessLogic.Services;

/// <summary>
/// Account lockout. An account is blocked by an administrator or for inactivity (MasterAppUser.Block
/// clears LockoutEnabled, Enable sets it again), or locked for a while after failed sign-ins
/// (LockoutEnd in the future). The limit of failed attempts and the lockout time come from the
/// Identity lockout options (MaxFailedAccessAttempts, DefaultLockoutTimeSpan).
/// </summary>
public class LockOutManager : ILockOutManager
{
    private readonly IUserReadService _userReadService;
    private readonly IUserWriteService _userWriteService;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly LockoutOptions _lockoutOptions;

    public LockOutManager(IUserReadService userReadService, IUserWriteService userWriteService,
        IDateTimeProvider dateTimeProvider, IOptions<IdentityOptions> identityOptions)
    {
        _userReadService = userReadService;
        _userWriteService = userWriteService;
        _dateTimeProvider = dateTimeProvider;
        _lockoutOptions = identityOptions.Value.Lockout;
    }

    /// <summary>
    /// True while the account is blocked or its temporary lockout has not ended.
    /// </summary>
    public bool IsLockedOut(MasterAppUser user)
    {
        return IsLockoutEnabled(user) || (user.LockoutEnd.HasValue && user.LockoutEnd.Value > Now);
    }

    /// <summary>
    /// True when the account has a temporary lockout whose end has passed.
    /// </summary>
    public bool IsTemporaryLockoutExpired(MasterAppUser user)
    {
        return user.LockoutEnd.HasValue && user.LockoutEnd.Value <= Now;
    }

    /// <summary>
    /// True when the account is blocked (its LockoutEnabled flag is cleared).
    /// </summary>
    public bool IsLockoutEnabled(MasterAppUser user)
    {
        return !user.LockoutEnabled;
    }

    /// <summary>
    /// enabled = true enables the account, false blocks it.
    /// </summary>
    public async Task<IdentityResult> SetLockoutEnabledAsync(string userId, bool enabled = true)
    {
        return await _userWriteService.SetLockoutEnabledAsync(userId, enabled);
    }

    public async Task<IdentityResult> SetLockoutEnabledAsync(string userId, bool enabled, DateTimeOffset? lockoutEnd)
    {
        var result = await _userWriteService.SetLockoutEnabledAsync(userId, enabled);

        return result.Succeeded
            ? await _userWriteService.SetLockoutEndAsync(userId, lockoutEnd)
            : result;
    }

    public async Task<IdentityResult> SetLockoutEndAsync(string userId, DateTimeOffset? lockoutEnd)
    {
        return await _userWriteService.SetLockoutEndAsync(userId, lockoutEnd);
    }

    /// <summary>
    /// Counts the failed attempt; when the count reaches MaxFailedAccessAttempts the account is
    /// locked for DefaultLockoutTimeSpan and the count starts again. A result that is already a
    /// lockout is reported as such without counting.
    /// </summary>
    public async Task<HandleFailedLoginAttemptResult> HandleFailedLoginAttemptAsync(MasterAppUser user,
        SignInResult result, bool isAdAuth, AuthenticationContext context)
    {
        if (result.IsLockedOut || IsLockedOut(user))
        {
            return new HandleFailedLoginAttemptResult(true, "The account is locked");
        }

        await _userWriteService.AccessFailedAsync(user.Id);
        var failedCount = await _userReadService.GetAccessFailedCountAsync(user.Id);

        if (failedCount < _lockoutOptions.MaxFailedAccessAttempts)
        {
            return new HandleFailedLoginAttemptResult(false,
                $"Invalid login or password, {_lockoutOptions.MaxFailedAccessAttempts - failedCount} attempt(s) left");
        }

        var lockoutEnd = Now.Add(_lockoutOptions.DefaultLockoutTimeSpan);
        await _userWriteService.SetLockoutEndAsync(user.Id, lockoutEnd);
        await _userWriteService.ResetAccessFailedCountAsync(user.Id);

        return new HandleFailedLoginAttemptResult(true, $"The account is locked until {lockoutEnd:u}");
    }

    private DateTimeOffset Now => new(DateTime.SpecifyKind(_dateTimeProvider.Now, DateTimeKind.Utc));
}
