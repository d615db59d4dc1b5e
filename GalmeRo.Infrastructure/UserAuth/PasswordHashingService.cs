/*
 * Hashes passwords with PBKDF2-HMAC-SHA256 at 10,000 iterations, salted with the user's id. The
 * 32-byte key is returned as a 44-character Base64 string.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Cryptography.KeyDerivation;
using System;
using GalmeRo.BusinessLogic.Abstractions.Services;

namespace GalmeRo.Infrastructure.UserAuth;

public class PasswordHashingService : IPasswordHashingService
{
    //Однонаправленный хэш с уникальными солями для каждого юзера
    //https://code-maze.com/aspnet-one-way-hashing-for-password/
    public string HashPassword(string userId, string password)
    {
        // userId must parse as a GUID, because its 16 bytes are the salt; any other string makes
        // Guid.Parse throw a FormatException.
        return Convert.ToBase64String(
            KeyDerivation.Pbkdf2(
                 password,
                 Guid.Parse(userId).ToByteArray(),
                 KeyDerivationPrf.HMACSHA256,
                 10000,
                 32));
    }

    /// <summary>
    /// The hash is recomputed and compared as a string, so changing the salt, the iteration count
    /// or the length makes every stored hash fail to match.
    /// </summary>
    public bool VerifyPassword(string userId, string password, string passwordHash)
    {
        return HashPassword(userId, password) == passwordHash;
    }
}
