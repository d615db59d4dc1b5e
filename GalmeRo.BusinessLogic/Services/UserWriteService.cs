/*
 * Creates, edits and deletes user accounts, and manages their roles, external logins, lockout
 * state, password-reset tokens and password checks. Almost every public method passes a lambda to
 * the database factory's RunInTransactionAsync. Inside it the method loads what it needs, changes
 * tracked entities, and calls CommitAsync only on the success path. Early failure returns skip
 * CommitAsync. Create, change and reset all set a password, and they share two helpers that must
 * run inside the caller's transaction: one checks and trims password history, the other upserts
 * the password claims. A token stored by GeneratePasswordResetTokenAsync is the only kind that
 * ResetPasswordAsync accepts.
 */
using Master.Common;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.UserAuth;
using GalmeRo.Infrastructure.UserAuth;

namespace GalmeRo.BusinessLogic.Services;

public class UserWriteService : IUserWriteService
{
	private readonly IMasterDatabaseFactory _dbFactory;
	/// <summary>
	/// Used only for password-history entries, hashed from user id and password, which are compared
	/// by plain string equality.
	/// </summary>
	private readonly IPasswordHashingService _passwordHasher;
	/// <summary>
	/// Produces and verifies the login hash stored in MasterAppUser.PasswordHash.
	/// </summary>
	private readonly IPasswordHasher<MasterAppUser> _identityPasswordHasher;
	/// <summary>
	/// Supplies PasswordHistoryLength; zero turns password history off.
	/// </summary>
	private readonly SecurityConfiguration _securityConfiguration;
	private readonly IdentityErrorDescriber _errorDescriber;
	private readonly IMasterUserIdentityErrorDescriber _masterUserErrorDescriber;
	private readonly IDateTimeProvider _dateTimeProvider;

	public UserWriteService(
		IMasterDatabaseFactory dbFactory,
		IPasswordHashingService passwordHasher,
		IPasswordHasher<MasterAppUser> identityPasswordHasher,
		SecurityConfiguration securityConfiguration,
		IdentityErrorDescriber errorDescriber,
		IMasterUserIdentityErrorDescriber masterUserErrorDescriber,
		IDateTimeProvider dateTimeProvider)
	{
		_dbFactory = dbFactory;
		_passwordHasher = passwordHasher;
		_identityPasswordHasher = identityPasswordHasher;
		_securityConfiguration = securityConfiguration;
		_errorDescriber = errorDescriber;
		_masterUserErrorDescriber = masterUserErrorDescriber;
		_dateTimeProvider = dateTimeProvider;
	}

	/// <summary>
	/// New accounts get a new security stamp, and a password change is required by default. The
	/// caller's ConcurrencyStamp is kept if one is set.
	/// </summary>
	public async Task<IdentityResult> CreateAsync(MasterAppUser user, string password, bool passwordChangeRequired = true)
	{
		user.SecurityStamp = Guid.NewGuid().ToString();
		user.ConcurrencyStamp ??= Guid.NewGuid().ToString();
		// Normalizes with ToUpperInvariant, the same way the duplicate and role lookups below do,
		// so names that differ only in case count as equal. Email is normalized but never checked
		// for duplicates.
		user.NormalizedUserName = user.UserName?.ToUpperInvariant();
		user.NormalizedEmail = user.Email?.ToUpperInvariant();
		user.PasswordHash = _identityPasswordHasher.HashPassword(user, password);

		// Enable is the same call SetLockoutEnabledAsync makes for true, so every new account
		// starts in that state.
		user.Enable();

		return await _dbFactory.RunInTransactionAsync(async db =>
		{
			if (await db.Set<MasterAppUser>().AnyAsync(u => u.NormalizedUserName == user.NormalizedUserName))
			{
				return IdentityResult.Failed(_errorDescriber.DuplicateUserName(user.UserName ?? string.Empty));
			}

			db.Set<MasterAppUser>().Add(user);
			// Writes the user row inside the still-open transaction before the history and claim
			// rows keyed by user.Id are added. If the history check then fails, the method returns
			// without reaching CommitAsync.
			await db.SaveChangesWithoutTransactionCommitAsync();

			var passwordHistoryResult = await UpdatePasswordHistoryInTransactionAsync(user.Id, password, db);
			if (!passwordHistoryResult.Succeeded)
			{
				return passwordHistoryResult;
			}

			await UpdatePasswordClaimsInTransactionAsync(user.Id, passwordChangeRequired, db);
			await db.CommitAsync();
			return IdentityResult.Success;
		});
	}

	/// <summary>
	/// Copies only the listed fields onto the stored row. LockoutEnd and the lockout flag are left
	/// alone, and PasswordHash is copied as given, with no history check or claim update.
	/// </summary>
	public async Task<IdentityResult> UpdateAsync(MasterAppUser user)
	{
		user.NormalizedUserName = user.UserName?.ToUpperInvariant();
		user.NormalizedEmail = user.Email?.ToUpperInvariant();

		return await _dbFactory.RunInTransactionAsync(async db =>
		{
			var tracked = await db.Set<MasterAppUser>().FirstOrDefaultAsync(u => u.Id == user.Id);
			if (tracked == null)
			{
				return IdentityResult.Failed(_masterUserErrorDescriber.UserNotFound());
			}

			// Excludes the user's own Id, so saving an unchanged name is not reported as a
			// duplicate.
			if (await db.Set<MasterAppUser>().AnyAsync(u => u.Id != user.Id && u.NormalizedUserName == user.NormalizedUserName))
			{
				return IdentityResult.Failed(_errorDescriber.DuplicateUserName(user.UserName ?? string.Empty));
			}

			tracked.UserName = user.UserName;
			tracked.NormalizedUserName = user.NormalizedUserName;
			tracked.Email = user.Email;
			tracked.NormalizedEmail = user.NormalizedEmail;
			tracked.EmailConfirmed = user.EmailConfirmed;
			tracked.PasswordHash = user.PasswordHash;
			tracked.SecurityStamp = user.SecurityStamp;
			tracked.PhoneNumber = user.PhoneNumber;
			tracked.PhoneNumberConfirmed = user.PhoneNumberConfirmed;
			tracked.TwoFactorEnabled = user.TwoFactorEnabled;
			tracked.AccessFailedCount = user.AccessFailedCount;
			// The stamp is always regenerated here and is never compared with the caller's value.
			tracked.ConcurrencyStamp = Guid.NewGuid().ToString();

			await db.CommitAsync();
			return IdentityResult.Success;
		});
	}

	public async Task<IdentityResult> DeleteAsync(string userId)
	{
		return await _dbFactory.RunInTransactionAsync(async db =>
		{
			var user = await db.Set<MasterAppUser>().FirstOrDefaultAsync(u => u.Id == userId);
			if (user == null)
			{
				return IdentityResult.Failed(_masterUserErrorDescriber.UserNotFound());
			}

			db.Set<MasterAppUser>().Remove(user);
			await db.CommitAsync();
			return IdentityResult.Success;
		});
	}

	/// <summary>
	/// A password change is not required afterwards by default. Order matters: verify the current
	/// password, check the history, then replace the hash and stamp.
	/// </summary>
	public async Task<IdentityResult> ChangePasswordAsync(string userId, string currentPassword, string newPassword, bool passwordChangeRequired = false)
	{
		return await _dbFactory.RunInTransactionAsync(async db =>
		{
			var user = await db.Set<MasterAppUser>().FirstOrDefaultAsync(u => u.Id == userId);
			if (user == null)
			{
				return IdentityResult.Failed(_masterUserErrorDescriber.UserNotFound());
			}

			// Only Failed is rejected, so SuccessRehashNeeded counts as a match.
			if (_identityPasswordHasher.VerifyHashedPassword(user, user.PasswordHash!, currentPassword) == PasswordVerificationResult.Failed)
			{
				return IdentityResult.Failed(_errorDescriber.PasswordMismatch());
			}

			// The history check runs before the new hash is assigned, so a reused password leaves
			// the user untouched.
			var passwordHistoryResult = await UpdatePasswordHistoryInTransactionAsync(userId, newPassword, db);
			if (!passwordHistoryResult.Succeeded)
			{
				return passwordHistoryResult;
			}

			user.PasswordHash = _identityPasswordHasher.HashPassword(user, newPassword);
			// A new security stamp is issued with every password change.
			user.SecurityStamp = Guid.NewGuid().ToString();

			await UpdatePasswordClaimsInTransactionAsync(userId, passwordChangeRequired, db);
			await db.CommitAsync();
			return IdentityResult.Success;
		});
	}

	public async Task<IdentityResult> ResetPasswordAsync(string userId, string token, string newPassword, bool passwordChangeRequired = false)
	{
		return await _dbFactory.RunInTransactionAsync(async db =>
		{
			var user = await db.Set<MasterAppUser>().FirstOrDefaultAsync(u => u.Id == userId);
			if (user == null)
			{
				return IdentityResult.Failed(_masterUserErrorDescriber.UserNotFound());
			}

			// Looks up the single reset-token row per user that GeneratePasswordResetTokenAsync
			// writes. The token must equal the stored value exactly.
			var tokenEntity = await db.Set<IdentityUserToken<string>>().FirstOrDefaultAsync(t => t.UserId == userId && t.LoginProvider == "ResetPassword" && t.Name == "ResetPasswordToken");

			if (tokenEntity == null || tokenEntity.Value != token)
			{
				return IdentityResult.Failed(_errorDescriber.InvalidToken());
			}

			var passwordHistoryResult = await UpdatePasswordHistoryInTransactionAsync(userId, newPassword, db);
			if (!passwordHistoryResult.Succeeded)
			{
				return passwordHistoryResult;
			}

			user.PasswordHash = _identityPasswordHasher.HashPassword(user, newPassword);
			user.SecurityStamp = Guid.NewGuid().ToString();

			// The token row is removed together with the password change, so a token works only
			// once. If the history check fails, it stays stored.
			db.Set<IdentityUserToken<string>>().Remove(tokenEntity);
			await UpdatePasswordClaimsInTransactionAsync(userId, passwordChangeRequired, db);
			await db.CommitAsync();
			return IdentityResult.Success;
		});
	}

	/// <summary>
	/// Idempotent: a user who already has the role gets Success without a write. An unknown role
	/// name fails.
	/// </summary>
	public async Task<IdentityResult> AddToRoleAsync(string userId, string roleName)
	{
		return await _dbFactory.RunInTransactionAsync(async db =>
		{
			var normalized = roleName.ToUpperInvariant();
			var role = await db.Set<MasterAppRole>().FirstOrDefaultAsync(r => r.NormalizedName == normalized);
			if (role == null)
			{
				return IdentityResult.Failed(_masterUserErrorDescriber.RoleNotFound(roleName));
			}

			var existing = await db.Set<IdentityUserRole<string>>()
				.FirstOrDefaultAsync(ur => ur.UserId == userId && ur.RoleId == role.Id);

			if (existing != null)
			{
				return IdentityResult.Success;
			}

			db.Set<IdentityUserRole<string>>().Add(new IdentityUserRole<string> { UserId = userId, RoleId = role.Id });
			await db.CommitAsync();
			return IdentityResult.Success;
		});
	}

	/// <summary>
	/// Stops at the first unknown role name and returns before CommitAsync. Roles added earlier in
	/// the same call are therefore not committed by this method.
	/// </summary>
	public async Task<IdentityResult> AddToRolesAsync(string userId, IEnumerable<string> roleNames)
	{
		return await _dbFactory.RunInTransactionAsync(async db =>
		{
			foreach (var roleName in roleNames)
			{
				var normalized = roleName.ToUpperInvariant();
				var role = await db.Set<MasterAppRole>().FirstOrDefaultAsync(r => r.NormalizedName == normalized);
				if (role == null)
				{
					return IdentityResult.Failed(_masterUserErrorDescriber.RoleNotFound(roleName));
				}

				var existing = await db.Set<IdentityUserRole<string>>()
					.FirstOrDefaultAsync(ur => ur.UserId == userId && ur.RoleId == role.Id);

				if (existing == null)
				{
					db.Set<IdentityUserRole<string>>().Add(new IdentityUserRole<string> { UserId = userId, RoleId = role.Id });
				}
			}

			await db.CommitAsync();
			return IdentityResult.Success;
		});
	}

	/// <summary>
	/// Removing a role the user does not have returns Success without a write. An unknown role
	/// still fails.
	/// </summary>
	public async Task<IdentityResult> RemoveFromRoleAsync(string userId, string roleName)
	{
		return await _dbFactory.RunInTransactionAsync(async db =>
		{
			var normalized = roleName.ToUpperInvariant();
			var role = await db.Set<MasterAppRole>().FirstOrDefaultAsync(r => r.NormalizedName == normalized);
			if (role == null)
			{
				return IdentityResult.Failed(_masterUserErrorDescriber.RoleNotFound(roleName));
			}

			var userRole = await db.Set<IdentityUserRole<string>>()
				.FirstOrDefaultAsync(ur => ur.UserId == userId && ur.RoleId == role.Id);

			if (userRole == null)
			{
				return IdentityResult.Success;
			}

			db.Set<IdentityUserRole<string>>().Remove(userRole);
			await db.CommitAsync();
			return IdentityResult.Success;
		});
	}

	/// <summary>
	/// Like AddToRolesAsync, an unknown role name ends the loop before CommitAsync, and links the
	/// user lacks are skipped.
	/// </summary>
	public async Task<IdentityResult> RemoveFromRolesAsync(string userId, IEnumerable<string> roleNames)
	{
		return await _dbFactory.RunInTransactionAsync(async db =>
		{
			foreach (var roleName in roleNames)
			{
				var normalized = roleName.ToUpperInvariant();
				var role = await db.Set<MasterAppRole>().FirstOrDefaultAsync(r => r.NormalizedName == normalized);
				if (role == null)
				{
					return IdentityResult.Failed(_masterUserErrorDescriber.RoleNotFound(roleName));
				}

				var userRole = await db.Set<IdentityUserRole<string>>()
					.FirstOrDefaultAsync(ur => ur.UserId == userId && ur.RoleId == role.Id);

				if (userRole != null)
				{
					db.Set<IdentityUserRole<string>>().Remove(userRole);
				}
			}

			await db.CommitAsync();
			return IdentityResult.Success;
		});
	}

	public async Task<IdentityResult> SetLockoutEnabledAsync(string userId, bool enabled)
	{
		return await _dbFactory.RunInTransactionAsync(async db =>
		{
			var user = await db.Set<MasterAppUser>().FirstOrDefaultAsync(u => u.Id == userId);
			if (user == null)
			{
				return IdentityResult.Failed(_masterUserErrorDescriber.UserNotFound());
			}

			// true maps to Enable and false maps to Block. Those methods on the user decide what
			// actually changes.
			if (enabled)
			{
				user.Enable();
			}
			else
			{
				user.Block();
			}

			await db.CommitAsync();
			return IdentityResult.Success;
		});
	}

	public async Task<IdentityResult> SetLockoutEndAsync(string userId, DateTimeOffset? lockoutEnd)
	{
		return await _dbFactory.RunInTransactionAsync(async db =>
		{
			var user = await db.Set<MasterAppUser>().FirstOrDefaultAsync(u => u.Id == userId);
			if (user == null)
			{
				return IdentityResult.Failed(_masterUserErrorDescriber.UserNotFound());
			}
			// A null lockoutEnd clears the end date.
			user.LockoutEnd = lockoutEnd;
			await db.CommitAsync();
			return IdentityResult.Success;
		});
	}

	public async Task<IdentityResult> AccessFailedAsync(string userId)
	{
		return await _dbFactory.RunInTransactionAsync(async db =>
		{
			var user = await db.Set<MasterAppUser>().FirstOrDefaultAsync(u => u.Id == userId);
			if (user == null)
			{
				return IdentityResult.Failed(_masterUserErrorDescriber.UserNotFound());
			}

			// Only increments the counter. No lockout end is set here, whatever the count reaches.
			user.AccessFailedCount++;
			await db.CommitAsync();
			return IdentityResult.Success;
		});
	}

	public async Task<IdentityResult> ResetAccessFailedCountAsync(string userId)
	{
		return await _dbFactory.RunInTransactionAsync(async db =>
		{
			var user = await db.Set<MasterAppUser>().FirstOrDefaultAsync(u => u.Id == userId);
			if (user == null)
			{
				return IdentityResult.Failed(_masterUserErrorDescriber.UserNotFound());
			}

			user.AccessFailedCount = 0;
			await db.CommitAsync();
			return IdentityResult.Success;
		});
	}

	/// <summary>
	/// Adds the login row without checking that the user exists or that the provider/key pair is
	/// new.
	/// </summary>
	public async Task<IdentityResult> AddLoginAsync(string userId, UserLoginInfo loginInfo)
	{
		return await _dbFactory.RunInTransactionAsync(async db =>
		{
			db.Set<IdentityUserLogin<string>>().Add(new IdentityUserLogin<string>
			{
				UserId = userId,
				LoginProvider = loginInfo.LoginProvider,
				ProviderKey = loginInfo.ProviderKey,
				ProviderDisplayName = loginInfo.ProviderDisplayName
			});
			await db.CommitAsync();
			return IdentityResult.Success;
		});
	}

	public async Task<IdentityResult> RemoveLoginAsync(string userId, string loginProvider, string providerKey)
	{
		return await _dbFactory.RunInTransactionAsync(async db =>
		{
			var login = await db.Set<IdentityUserLogin<string>>()
				.FirstOrDefaultAsync(l => l.UserId == userId && l.LoginProvider == loginProvider && l.ProviderKey == providerKey);

			// Idempotent by design
			if (login == null)
			{
				return IdentityResult.Success;
			}

			db.Set<IdentityUserLogin<string>>().Remove(login);
			await db.CommitAsync();
			return IdentityResult.Success;
		});
	}

	/// <summary>
	/// 32 random bytes from the cryptographic generator, Base64-encoded, give a 44-character token.
	/// The user is not checked for existence, and no expiry is stored.
	/// </summary>
	public async Task<string> GeneratePasswordResetTokenAsync(string userId)
	{
		var token = Convert.ToBase64String(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32));
		await _dbFactory.RunInTransactionAsync(async db =>
		{
			var existing = await db.Set<IdentityUserToken<string>>()
				.FirstOrDefaultAsync(t => t.UserId == userId && t.LoginProvider == "ResetPassword" && t.Name == "ResetPasswordToken");

			// One row per user: a new token replaces the old value, so any earlier token stops
			// matching.
			if (existing == null)
			{
				db.Set<IdentityUserToken<string>>().Add(new IdentityUserToken<string>
				{
					UserId = userId,
					LoginProvider = "ResetPassword",
					Name = "ResetPasswordToken",
					Value = token
				});
			}
			else
			{
				existing.Value = token;
			}

			await db.CommitAsync();
		});

		return token;
	}

	/// <summary>
	/// Read-only check. It returns false for an unknown user or a null hash, treats
	/// SuccessRehashNeeded as a match, and neither rehashes nor touches the failed-access count.
	/// </summary>
	public async Task<bool> CheckPasswordAsync(string userId, string password)
	{
		var user = await _dbFactory.RunInTransactionAsync(async db =>
			await db.Set<MasterAppUser>().FirstOrDefaultAsync(u => u.Id == userId));

		if (user?.PasswordHash == null)
		{
			return false;
		}

		return _identityPasswordHasher.VerifyHashedPassword(user, user.PasswordHash, password)
			!= PasswordVerificationResult.Failed;
	}

	/// <summary>
	/// Works on the caller's db and never commits, so its rows are saved only by the caller's
	/// CommitAsync. It rejects a password whose history hash matches any stored entry, not only the
	/// newest ones.
	/// </summary>
	private async Task<IdentityResult> UpdatePasswordHistoryInTransactionAsync(string userId, string newPassword, IMasterDataBase db)
	{
		if (_securityConfiguration.PasswordHistoryLength == 0)
			return IdentityResult.Success;

		var newHash = _passwordHasher.HashPassword(userId, newPassword);
		// Newest first, so the Skip below drops the oldest entries.
		var passwordHistory = await db.Set<PasswordHistory>()
			.Where(e => e.UserId == userId)
			.OrderByDescending(e => e.Date)
			.ToListAsync();

		if (passwordHistory.Any(e => e.PasswordHash == newHash))
		{
			return IdentityResult.Failed(
				_masterUserErrorDescriber.PasswordFoundInHistory(_securityConfiguration.PasswordHistoryLength));
		}

		db.Set<PasswordHistory>().Add(new PasswordHistory
		{
			UserId = userId,
			Date = _dateTimeProvider.Now,
			PasswordHash = newHash
		});

		// The new entry is not in this list yet, so keeping PasswordHistoryLength - 1 old entries
		// leaves PasswordHistoryLength in total. Example: length 3 with 4 stored entries skips 2
		// and deletes the 2 oldest, leaving 2 plus the new one. With length 1, every old entry is
		// deleted after the duplicate check.
		var entriesToDelete = passwordHistory.Skip(_securityConfiguration.PasswordHistoryLength - 1).ToList();
		db.Set<PasswordHistory>().RemoveRange(entriesToDelete);

		return IdentityResult.Success;
	}

	/// <summary>
	/// Upserts two claims, LastPasswordChange and PasswordChangeRequired, one row each per user. It
	/// does not commit; the caller's CommitAsync saves them.
	/// </summary>
	private async Task UpdatePasswordClaimsInTransactionAsync(string userId, bool passwordChangeRequired, IMasterDataBase db)
	{
		// "O" is the round-trip ISO 8601 format, so the value keeps its offset and full precision
		// as text.
		var now = _dateTimeProvider.Now.ToString("O");
		var lastPasswordChange = await db.Set<IdentityUserClaim<string>>()
			.FirstOrDefaultAsync(c => c.UserId == userId && c.ClaimType == "LastPasswordChange");

		if (lastPasswordChange != null)
		{
			lastPasswordChange.ClaimValue = now;
		}
		else
		{
			db.Set<IdentityUserClaim<string>>().Add(new IdentityUserClaim<string>
			{
				UserId = userId,
				ClaimType = "LastPasswordChange",
				ClaimValue = now
			});
		}

		var passwordChangeRequiredClaim = await db.Set<IdentityUserClaim<string>>()
			.FirstOrDefaultAsync(c => c.UserId == userId && c.ClaimType == "PasswordChangeRequired");

		if (passwordChangeRequiredClaim != null)
		{
			// bool.ToString stores "True" or "False".
			passwordChangeRequiredClaim.ClaimValue = passwordChangeRequired.ToString();
		}
		else
		{
			db.Set<IdentityUserClaim<string>>().Add(new IdentityUserClaim<string>
			{
				UserId = userId,
				ClaimType = "PasswordChangeRequired",
				ClaimValue = passwordChangeRequired.ToString()
			});
		}
	}
}
