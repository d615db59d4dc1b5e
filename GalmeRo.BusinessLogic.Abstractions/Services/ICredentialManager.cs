/*
 * Stored CredentialInfo and encryption with it: ensure, check, change, delete, get and set it,
 * list the encrypted setting types, and encrypt, decrypt or try to decrypt strings with or without
 * an explicit CredentialInfo.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.Credentials;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface ICredentialManager
{
	Task EnsureCredentialInfoExistAsync();
	Task<bool> CredentialInfoIsUpToDate();
	/// <summary>
	/// The skip flag is passed to the change call, which returns a ReEncryptReport.
	/// </summary>
	Task<ReEncryptReport> ChangeCredentialInfo(bool skipUnDecryptedSecrets);
	Task DeleteAllCredentialInfo();
	Task<CredentialInfo?> GetCredentialInfo();
	Task SetCredentialInfo(string key, string salt);
	List<SettingType> GetEncryptedSettingTypes();
	string EncryptData(string data);
	Task<string> EncryptDataAsync(string data);
	string EncryptData(string data, CredentialInfo credentialInfo);
	string DecryptData(string encryptedString, CredentialInfo credentialInfo);
	/// <summary>
	/// Try form of DecryptData that returns a bool and gives the text through an out parameter.
	/// </summary>
	bool TryDecryptData(string encryptedString, CredentialInfo credentialInfo, out string decryptedString);
}
