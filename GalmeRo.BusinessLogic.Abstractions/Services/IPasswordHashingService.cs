using GalmeRo.Common.Attributes;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

/// <summary>
/// Service for hashing and verifying user passwords using BCrypt algorithm.
/// Provides industry-standard password security with per-password salt generation
/// and configurable cost factor for adaptive security.
/// </summary>
[MasterService]
public interface IPasswordHashingService
{
    /// <summary>
    /// Hashes a plain text password using BCrypt algorithm with per-password salt generation.
    /// </summary>
    /// <param name="userId">User identifier</param>
    /// <param name="password">Plain text password to hash</param>
    /// <returns>BCrypt hash string containing algorithm, cost, salt, and hash</returns>
    /// <exception cref="ArgumentNullException">Thrown when password or userId is null</exception>
    public string HashPassword(string userId, string password);

    /// <summary>
    /// Verifies a plain text password against a BCrypt hash.
    /// </summary>            
    /// <param name="userId">User identifier</param>
    /// <param name="password">Plain text password to verify</param>
    /// <param name="passwordHash">BCrypt hash to verify against</param>
    /// <returns>True if the password matches the hash, false otherwise</returns>
    /// <exception cref="ArgumentNullException">Thrown when password or passwordHash is null</exception>
    public bool VerifyPassword(string userId, string password, string passwordHash);
}
