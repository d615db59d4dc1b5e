using Microsoft.AspNetCore.Identity;
using GalmeRo.Common.UserAuth;
using System;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Abstractions.Auth;

/// <summary>
/// Lockout checks and changes for a user, plus handling of a failed sign-in attempt.
/// </summary>
public interface ILockOutManager
{
    /// <summary>
    /// Reports whether the user is currently locked out.
    /// </summary>
    bool IsLockedOut(MasterAppUser user);

    /// <summary>
    /// Reports whether a time-limited lockout has already passed its end.
    /// </summary>
    bool IsTemporaryLockoutExpired(MasterAppUser user);

    /// <summary>
    /// Reports whether lockout is allowed for this user at all; when disabled, failed attempts
    /// should not lock the account.
    /// </summary>
    bool IsLockoutEnabled(MasterAppUser user);

    /// <summary>
    /// Проверяет возможность установки блокировки учетной записи находя пользователя по идентификатору
    /// Обнукляет количество отказовов в парольном доступе
    /// </summary>
    /// <param name="userId">Идентификатор пользователя</param>
    /// <param name="enabled">Флаг - Разрешить блокировку пользователя</param>
    Task<IdentityResult> SetLockoutEnabledAsync(string userId, bool enabled = true);

    /// <summary>
    /// Проверяет возможность установки блокировки учетной записи пользователя на заданный промежуток времени в случае положительного результата проверки.
    /// Обнуляет в допустимых случаях количество отказов в парольном доступе, устанавливает статус блокировки учетной записи, 
    /// сбрасывает(или устанавливает) код сброса пароля пользователя.
    /// </summary>
    /// <param name="userId">Идентификатор пользователя</param>
    /// <param name="lockoutEnd">Дата и время, в течение которых учетная запись будет заблокирована</param>
    Task<IdentityResult> SetLockoutEnabledAsync(string userId, bool enabled, DateTimeOffset? lockoutEnd);

    /// <summary>
    /// Устанавливает заданную дату (или отменяет блокировку с -infinity UTC), 
    /// до которой будет заблокировано проведение аутентификации пользователя по паролю.
    /// </summary>
    /// <param name="userId">Идентификатор пользователя</param>
    /// <param name="lockoutEnd">Дата и время, в течение которых учетная запись будет заблокирована</param>
    Task<IdentityResult> SetLockoutEndAsync(string userId, DateTimeOffset? lockoutEnd);

    /// <summary>
    /// Decides after a failed sign-in whether the account is now locked and what message to return.
    /// isAdAuth separates directory sign-in from local password sign-in; the context supplies the
    /// login, IP and user agent for the decision and logging.
    /// </summary>
    Task<HandleFailedLoginAttemptResult> HandleFailedLoginAttemptAsync(MasterAppUser user, SignInResult result, bool isAdAuth, AuthenticationContext context);
}
