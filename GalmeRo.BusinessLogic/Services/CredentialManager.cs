/*
 * Encrypts and decrypts stored credentials with a symmetric algorithm whose key and salt live in a
 * CredentialInfo table, themselves wrapped by ASP.NET Core Data Protection. Every encrypt or
 * decrypt call unwraps the stored key and salt through GetSecret, so a CredentialInfo row must
 * exist before data can be encrypted. EnsureCredentialInfoExistAsync or SetCredentialInfo creates
 * that row. ChangeCredentialInfo rotates the key by gathering the encrypted values from mail
 * accounts, agents, parameters, settings and warehouse settings. It re-encrypts each under a new
 * key inside one transaction and commits depending on the outcome.
 */
using Microsoft.AspNetCore.DataProtection;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Models.Credentials;
using Secret = GalmeRo.BusinessLogic.Abstractions.Models.Credentials.Secret;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Exceptions;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.Common.Models;

namespace GalmeRo.BusinessLogic.Services
{
    /// <inheritdoc cref="ICredentialManager" />
    public class CredentialManager : ICredentialManager
    {
        private readonly IDataProtector _provider;
        private readonly IMasterDatabaseFactory _databaseFactory;
        private readonly ISymmetricAlgorithm _algorithm;
        private readonly ILogger<CredentialManager> _logger;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="provider">Instance of <see cref="IDataProtectionProvider"/>/></param>
        /// <param name="databaseFactory">Instance of <see cref="IMasterDatabaseFactory"/></param>
        /// <param name="algorithm">Instance of <see cref="ISymmetricAlgorithm"/></param>
        /// <param name="logger">Instance of <see cref="ILogger{CredentialManager}"/></param>
        public CredentialManager(IDataProtectionProvider provider, IMasterDatabaseFactory databaseFactory, ISymmetricAlgorithm algorithm, ILogger<CredentialManager> logger)
        {
            // Values protected under this purpose string can only be unprotected by a protector
            // created with the same string, so changing it leaves stored key rows unreadable
            // through Unprotect.
            _provider = provider.CreateProtector("Master.Services.CredentialManager");
            _databaseFactory = databaseFactory;
            _algorithm = algorithm;
            _logger = logger;
        }

        /// <inheritdoc />
        public string EncryptData(string data)
        {
            // Blocks the calling thread until the key row is read; a missing row leaves
            // credentialInfo null, and the failure surfaces as the generic exception from the
            // overload below.
            var credentialInfo = GetCredentialInfo().GetAwaiter().GetResult();
            return EncryptData(data, credentialInfo);
        }

        /// <inheritdoc />
        public async Task<string> EncryptDataAsync(string data)
        {
            var credentialInfo = await GetCredentialInfo();
            return EncryptData(data, credentialInfo);
        }

        /// <inheritdoc />
        public string EncryptData(string data, CredentialInfo credentialInfo)
        {
            try
            {
                // The cipher output is base64-encoded so it can be stored as text; DecryptData
                // reverses this before decrypting.
                return Convert.ToBase64String(_algorithm.Encrypt(data, GetSecret(credentialInfo)));
            }
            catch (Exception ex)
            {
                // Any failure, including an unreadable key row, is logged with its cause and
                // rethrown as a plain Exception carrying only a fixed message.
                _logger.LogError(ex, "Attempt to encrypt credential has failed");
                throw new Exception("Attempt to encrypt credential has failed");
            }
        }

        /// <inheritdoc />
        public string DecryptData(string encryptedString, CredentialInfo credentialInfo)
        {
            // Null and empty ciphertext map to an empty string without reading the key.
            if (string.IsNullOrEmpty(encryptedString))
            {
                return string.Empty;
            }

            try
            {
                var bytes = Convert.FromBase64String(encryptedString);
                return _algorithm.Decrypt(bytes, GetSecret(credentialInfo));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Attempt to decrypt credential has failed");
                // Malformed base64, key errors and cipher errors all become DecryptionException
                // with the original message.
                throw new DecryptionException(ex.Message);
            }
        }

        /// <inheritdoc />
        public bool TryDecryptData(string encryptedString, CredentialInfo credentialInfo, out string decryptedString)
        {
            // Unlike DecryptData, null or empty input is not special-cased; any exception yields
            // false with an empty output.
            try
            {
                var bytes = Convert.FromBase64String(encryptedString);
                decryptedString = _algorithm.Decrypt(bytes, GetSecret(credentialInfo));
                var unsuccessList = new List<string>{"Attempt to decrypt credential has failed",
                "The payload was invalid. For more information go to http://aka.ms/dataprotectionwarning" };
                // A decrypted value equal to one of the two listed failure messages is also
                // reported as a failure, while decryptedString still holds that message.
                var successResult = !unsuccessList.Contains(decryptedString);
                return successResult;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Attempt to decrypt credential has failed");
                decryptedString = string.Empty;
                return false;
            }
        }

        /// <inheritdoc />
        public string ProtectKeyInfo(string keyInfo)
        {
            // Wraps the text under the purpose set in the constructor; UnprotectKeyInfo reverses
            // it.
            return _provider.Protect(keyInfo);
        }

        /// <inheritdoc />
        public async Task EnsureCredentialInfoExistAsync()
        {
            await _databaseFactory.RunInTransactionAsync(
                async db =>
                {
                    // The check and the insert share one transaction, so a call creates at most
                    // one row and leaves existing rows as they are.
                    var credentialInfoIsExist = await db.AnyAsync<CredentialInfo>(p => p.Id > 0);
                    if (credentialInfoIsExist)
                    {
                        return;
                    }

                    var newCredentialInfo = GenerateCredentialInfo();
                        
                    db.Insert(newCredentialInfo);
                    await db.CommitAsync();
                }, null);
        }

        /// <inheritdoc />
        public async Task<bool> CredentialInfoIsUpToDate()
        {
            try
            {
                // GetSecret either returns a new Secret or throws, so the result is true exactly
                // when a row exists and its key and salt can be unprotected and base64-decoded.
                var credentialInfo = await GetCredentialInfo();
                if (credentialInfo == null)
                {
                    return false;
                }
                else
                {
                    //test of credentials
                    return GetSecret(credentialInfo) != null; 
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.ToString());
                return false;
            }
        }

        /// <inheritdoc />
        public async Task DeleteAllCredentialInfo()
        {
            // Removes every key row; encrypt and decrypt calls then fail until a row is created
            // again.
            await _databaseFactory.RunInTransactionAsync(async db =>
            {
                var allCredentialInfo = await db.FindAll<CredentialInfo>(p => p.Id > 0).ToListAsync();
                db.RemoveRange(allCredentialInfo);
                await db.CommitAsync();
            }, null);
        }

        /// <inheritdoc />
        public async Task<ReEncryptReport> ChangeCredentialInfo(bool skipUnDecryptedSecrets)
        {
            try
            {
                return await _databaseFactory.RunInTransactionAsync(async db =>
                {
                    // The new key and salt are generated before any secret is touched, and only
                    // their protected strings are copied onto the existing row, so the row keeps
                    // its id.
                    var newKeyInfo = GenerateCredentialInfo();
                    var keyInfo = await db.FindAsync<CredentialInfo>(p => p.Id > 0);

                    // all secrets
                    var secrets = await GetAllSecretsAsync(db);

                    // Every secret is tried even after a failure; the re-encrypted ones are
                    // already marked for update, so the commit decision below covers them all at
                    // once.
                    var allSuccess = TryReEncryptSecret(db, secrets, keyInfo, newKeyInfo, out var failedSecrets);
                    keyInfo.SecretKey = newKeyInfo.SecretKey;
                    keyInfo.Salt = newKeyInfo.Salt;
                    // Returning without CommitAsync leaves the new key and all re-encrypted values
                    // uncommitted. With skipUnDecryptedSecrets set, the commit goes ahead and the
                    // failed secrets, still under the old key, are listed in the report.
                    if (!skipUnDecryptedSecrets && !allSuccess)
                    {
                        //does not commit 
                        return new ReEncryptReport(false, failedSecrets);
                    }

                    await db.CommitAsync();
                    return new ReEncryptReport(true, failedSecrets);
                }, null);
            }
            catch (Exception ex)
            {
                // Errors here are logged and rethrown unchanged, unlike the encrypt and decrypt
                // paths.
                _logger.LogError(ex, "Attempt to change key info has failed");
                throw;
            }

        }


        private async Task<List<ISecretEntity>> GetAllSecretsAsync(IMasterDataBase db) 
        {
            var secrets = await GetMailAccountSecretsAsync(db);
            // Agents count only when their Detailed record has a password; RPA parameters and
            // agent parameters count only for the two credential data types.
            secrets.AddRange((await db.FindAll<Agent>(query => query.Include(p => p.Detailed)).ToListAsync()).Where(p => p.Detailed?.Password != null));
            secrets.AddRange((await db.FindAll<RpaParameter>().ToListAsync()).Where(p => p.Type is Common.Models.Enums.DataType.StandardCredential or Common.Models.Enums.DataType.AuthCredential));
            secrets.AddRange(await db.FindAll<AgentParameter>(query => query.Include(p => p.RpaParameter))
                .Where(p => p.RpaParameter.Type == Common.Models.Enums.DataType.StandardCredential || p.RpaParameter.Type == Common.Models.Enums.DataType.AuthCredential).ToListAsync());
            // A matching setting may yield several secrets, so they are added through GetSecrets
            // rather than as the setting itself.
            var encryptedSettingTypes = GetEncryptedSettingTypes();
            var settings = await db.FindAll<Setting>()
                .Where(p => encryptedSettingTypes.Contains(p.SettingType))
                .ToArrayAsync();
            foreach (var setting in settings)
            {
                secrets.AddRange(setting.GetSecrets());
            }
            // Warehouse settings with a null or empty configuration hold nothing to re-encrypt and
            // are skipped.
            secrets.AddRange(await db.FindAll<WarehouseSetting>().Where(p => p.Configuration != null && p.Configuration != "").ToListAsync());
            return secrets;
        }

        private static async Task<List<ISecretEntity>> GetMailAccountSecretsAsync(IMasterDataBase db)
        {
            // One account may expose several secret wrappers through GetSecrets, all pointing at
            // the same account entity.
            var mailAccounts = await db.FindAll<MailAccountSettings>(_ => true).ToListAsync();
            var secrets = mailAccounts
                .SelectMany(p => p.GetSecrets())
                .ToList();
            return secrets;
        }


        private bool TryReEncryptSecret(IMasterDataBase db, List<ISecretEntity> secrets, CredentialInfo oldKeyInfo,
            CredentialInfo newKeyInfo, out List<ISecretEntity> failedSecrets)
        {
            var failed = false;
            failedSecrets = new List<ISecretEntity>();
            // Several secrets can share one mail account; the set passes each account to db.Update
            // once, after its first successfully re-encrypted secret.
            HashSet<long> mailAccountIds = new HashSet<long>();
            foreach (var secret in secrets)
            {
                if (!TryDecryptData(secret.EncryptedValue, oldKeyInfo, out var decryptedValue))
                {
                    failedSecrets.Add(secret);
                    failed = true;
                    continue;
                }
                
                // The old key decrypts and the new key encrypts, so the stored value is afterwards
                // readable only with newKeyInfo.
                secret.UpdateEncryptedValue(EncryptData(decryptedValue, newKeyInfo));
                if (secret is IMailAccountSecretWrapper mailAccountSecretWrapper)
                {
                    if (mailAccountIds.Add(mailAccountSecretWrapper.MailAccount.Id))
                    {
                        db.Update(mailAccountSecretWrapper.MailAccount);
                    }
                }
                else
                {
                    db.Update(secret);
                }
                
            }
            return !failed;
        }

        private CredentialInfo GenerateCredentialInfo()
        {
            // Raw key and salt bytes are base64-encoded before protection; GetSecret decodes them
            // the same way after unprotecting.
            string Protect(byte[] secretData) => ProtectKeyInfo(Convert.ToBase64String(secretData));

            var secret = _algorithm.GenerateSecret();

            return new CredentialInfo
            {
                SecretKey = Protect(secret.Key),
                Salt = Protect(secret.Salt)
            };
        }

        /// <summary>
        /// Returns first CredentialInfo from database
        /// </summary>
        /// <returns><see cref="CredentialInfo"/></returns>
        public async Task<CredentialInfo> GetCredentialInfo()
        {
            // Returns the first row, or null when the table is empty; no ordering is applied when
            // several rows exist.
            return await _databaseFactory.QuerySingleAsync<CredentialInfo>(
                credentials => credentials.FirstOrDefaultAsync(),
                null);
        }

        /// <inheritdoc />
        public async Task SetCredentialInfo(string key, string salt)
        {
            await _databaseFactory.RunInTransactionAsync(async db =>
            {
                // Replaces all existing rows with a single new one in one transaction; key and
                // salt are protected as given, so they must already be base64 text for GetSecret
                // to decode.
                var allCredentialInfo = await db.FindAll<CredentialInfo>(p => p.Id > 0).ToListAsync();
                db.RemoveRange(allCredentialInfo);
                var newCredentialInfo = new CredentialInfo
                {
                    SecretKey = ProtectKeyInfo(key),
                    Salt = ProtectKeyInfo(salt)
                };
                db.Insert(newCredentialInfo);
                await db.CommitAsync();
            }, null);
        }

        /// <summary>
        /// Returns list of setting with sensitive data
        /// </summary>
        /// <returns>List of <see cref="SettingType"/></returns>
        public List<SettingType> GetEncryptedSettingTypes()
        {
            // These types decide which settings GetAllSecretsAsync collects for re-encryption; a
            // type left out keeps its old ciphertext when the key changes.
            return new List<SettingType>
            {
                SettingType.LdapBindingSecret,
                SettingType.EmailPassword,
                SettingType.SmtpEmailPassword,
                SettingType.ImapEmailPassword,
                SettingType.Office365ClientSecret,
            };
        }

        /// <summary>
        /// Get secret info from CredentialInfo entity
        /// </summary>
        private Secret GetSecret(CredentialInfo credentialInfo)
        {
            // Both values are unprotected, then base64-decoded back into the raw bytes the
            // algorithm works with.
            var key = Convert.FromBase64String(UnprotectKeyInfo(credentialInfo.SecretKey));
            var salt = Convert.FromBase64String(UnprotectKeyInfo(credentialInfo.Salt));
            var secret = new Secret(key, salt);
            return secret;
        }

        /// <summary>
        /// Get value in readable format
        /// </summary>
        private string UnprotectKeyInfo(string keyInfo)
        {
            try
            {
                // Throws when the payload can't be unprotected normally, for example when its key
                // is revoked; the fallback below retries with revocation errors ignored.
                return _provider.Unprotect(keyInfo);
            }
            catch (Exception ex)
            {
                _logger.LogInformation(ex.ToString());
                // Only a persisted protector supports this retry; otherwise the original exception
                // is rethrown after logging.
                if (_provider is IPersistedDataProtector persister)
                {
                    // The stored string is base64url-decoded into the protected payload bytes.
                    var unprotectBytes = persister.DangerousUnprotect(DecodeBase64Url(keyInfo), true,
                     out _, out _);
                    // The unprotected bytes are read as UTF-8, matching how the string form of
                    // Protect encodes text.
                    return System.Text.Encoding.UTF8.GetString(unprotectBytes);
                }
                throw;
            }
        }

        private static byte[] DecodeBase64Url(string input)
        {
            var base64 = input.Replace('-', '+').Replace('_', '/');
            // Restores the padding that base64url drops: a 6-character input has remainder 2 and
            // gets "==", a 7-character one gets "=", and a multiple of 4 needs none.
            switch (base64.Length % 4)
            {
                case 2: base64 += "=="; break;
                case 3: base64 += "="; break;
            }
            return Convert.FromBase64String(base64);
        }
    }
}
