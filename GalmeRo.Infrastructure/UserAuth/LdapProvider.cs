/*
 * Answers Active Directory questions over LDAP: whether a user authenticates, which GUID key
 * identifies an account, and which users and groups match a filter or belong to a group. Every
 * public method first loads settings through GetSettingsAsync, which keeps them in _settingsCache
 * until InvalidateCache clears it, and then runs its blocking directory work inside Task.Run.
 * Single-account lookups and the user list open a Novell connection from GetLdapConnection,
 * connect, bind and run a subtree search. Group queries go through FindAll, which uses
 * System.DirectoryServices.Protocols with paged requests. User-supplied text is passed through
 * EscapeLdapFilterValue before it enters a filter, and objectGuid values come back as uppercase
 * hex strings.
 */
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common;
using GalmeRo.Common.Models.Enums;
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace GalmeRo.Infrastructure.UserAuth
{
    public class LdapProvider : IAdProvider
    {
        private readonly IActiveDirectorySettingsService _activeDirectorySettingsService;
        private readonly ILogger<LdapProvider> _logger;

        /// <summary>
        /// objectClass value placed in user filters; the memberOf query in
        /// GetActiveDirectoryUsersByGroupAsync also uses it.
        /// </summary>
        private readonly string ADUsersObjectClass = "user";
        /// <summary>
        /// Used as objectClass when listing groups and as objectCategory when looking up a group by
        /// cn.
        /// </summary>
        private readonly string ADGroupsObjectClass = "group";

        /// <summary>
        /// Parsed settings shared by every call on this instance; null means the next
        /// GetSettingsAsync reloads them from the settings service.
        /// </summary>
        private LdapSettings _settingsCache;

        public LdapProvider(IActiveDirectorySettingsService activeDirectorySettingsService, ILogger<LdapProvider> logger)
        {
            _activeDirectorySettingsService = activeDirectorySettingsService;
            _logger = logger;
        }

        public async Task<bool> RequireFullAdUserNameAsync()
        {
            var settings = await GetSettingsAsync();
            return settings.RequireFullAdUserName;
        }

        public async Task<bool> IsEnabledAsync()
        {
            var settings = await GetSettingsAsync();
            return settings.Enabled;
        }

        /// <summary>
        /// Call this after the stored settings change; otherwise the instance keeps answering with
        /// the values it parsed first.
        /// </summary>
        public void InvalidateCache()
        {
            _settingsCache = null;
        }

        private async Task<LdapSettings> GetSettingsAsync()
        {
            // A cached instance is returned as is, so changes to the stored settings are not seen
            // until InvalidateCache runs.
            if (_settingsCache is not null) return _settingsCache;
            // Entries whose decryption failed are dropped here, so ParseSettings treats them as
            // missing rather than as empty values.
            var adSettings = (await _activeDirectorySettingsService.GetSettingsDictAsync())
                .Where(s => s.Value.DecryptionException == null)
                .ToDictionary(k => k.Key, v => v.Value.Setting.Value);
            return _settingsCache = ParseSettings(adSettings);
        }

        private static LdapSettings ParseSettings(Dictionary<SettingType, string> adSettings)
        {
            // A missing key or any text that bool.TryParse rejects counts as false, so only "true"
            // (in any letter case) enables a flag.
            bool ParseBool(SettingType settingType) =>
                bool.TryParse(adSettings.GetValueOrDefault(settingType), out var result) && result;

            // RequireFullAdUserName is read on its own, so it takes effect even when the
            // connection settings below are incomplete.
            var requireFullAd = ParseBool(SettingType.RequireFullAdUserName);
            var settings = new LdapSettings { RequireFullAdUserName = requireFullAd };

            // All six connection keys must be present; if any one is missing, Enabled, Server,
            // Port and the rest keep their defaults, which leaves LDAP off.
            if (adSettings.TryGetValue(SettingType.LdapEnabled, out var enabled)
                && adSettings.TryGetValue(SettingType.LdapController, out var server)
                && adSettings.TryGetValue(SettingType.LdapPort, out var port)
                && adSettings.TryGetValue(SettingType.LdapBindingId, out var user)
                && adSettings.TryGetValue(SettingType.LdapBindingSecret, out var password)
                && adSettings.TryGetValue(SettingType.LdapDomain, out var domain))
            {
                // Builds a copy with the connection fields filled in. A port that is not a number
                // becomes 0, and the global catalog and SSL flags default to false when absent.
                settings = settings with
                {
                    Enabled = bool.TryParse(enabled, out var e) && e,
                    Server = server,
                    Port = int.TryParse(port, out var p) ? p : 0,
                    User = user,
                    Password = password,
                    Domain = domain,
                    UseAdGlobalCatalog = ParseBool(SettingType.UseAdGlobalCatalog),
                    SslEnabled = ParseBool(SettingType.LdapSslEnabled)
                };
            }

            return settings;
        }

        public async Task<string> CheckIfAdUserExistsAsync(string userName)
        {
            var settings = await GetSettingsAsync();

            // The Novell calls block, so the search runs on a pool thread. Connection, bind or
            // search errors are logged and turned into a null result.
            return await Task.Run(() =>
            {
                // This lookup always searches below the configured domain's DN, even when
                // UseAdGlobalCatalog is set.
                var domainDN = GetDomainDN(settings.Domain);
                var attributesToReturn = new[] { "objectGuid" };
                // The name is only escaped, so just the account whose sAMAccountName equals it
                // can match.
                var fixedUsername = EscapeLdapFilterValue(userName);

                var searchEntry = $"sAMAccountName={fixedUsername}";

                using var connection = GetLdapConnection(settings);
                try
                {
                    _logger.LogInformation($"LDAP Connect: AD user existence checking");
                    connection.Connect(settings.Server, settings.Port);
                    _logger.LogInformation($"LDAP Connected: AD user existence checking");
                    _logger.LogInformation($"LDAP Binding: AD user existence checking");
                    // Binds with the service account as user@domain, not with the credentials of
                    // the user being looked up.
                    connection.Bind(settings.User + "@" + settings.Domain, settings.Password);
                    _logger.LogInformation($"LDAP Binded: AD user existence checking");
                    if (connection.Bound)
                    {
                        var constraints = connection.SearchConstraints;
                        // The constraints are copied, changed and assigned back so that the
                        // following search follows referrals to other servers.
                        constraints.ReferralFollowing = true;
                        connection.Constraints = constraints;

                        var lsc = connection.Search(
                            domainDN,
                            Novell.Directory.Ldap.LdapConnection.ScopeSub,
                            searchEntry,
                            attributesToReturn,
                            false,
                            (Novell.Directory.Ldap.LdapSearchConstraints)null
                            );

                        // Only the first match is read; for "jdoe" the result is the hex form of
                        // that entry's objectGuid, and no match gives null.
                        if (lsc.HasMore())
                        {
                            Novell.Directory.Ldap.LdapEntry nextEntry = lsc.Next();
                            string value = nextEntry.GetAttribute("objectGuid").StringValue;
                            if (value is not null)
                            {
                                return ExtractSinglePropertyValueFromByteArray(System.Text.Encoding.ASCII.GetBytes(value));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError($"LDAP Error (AD user existence checking): {{ex}}", ex.Message);
                }

                return null;
            });
        }

        public async Task<LdapAuth> ValidAsync(string userName, string passwd)
        {
            var settings = await GetSettingsAsync();

            // The result is false unless the bind with the user's own password succeeds and the
            // user's entry is then found with an objectGuid.
            return await Task.Run(() =>
            {
                string adUserName;
                string searchEntry;
                // "CORP\jdoe" gives a bind name of "jdoe@CORP" and a userPrincipalName search.
                // Text before the first backslash is the domain and text after the last is the
                // user.
                if (userName.Contains(@"\"))
                {
                    // case when user tries to login using Domain\\UserName notation
                    var loginSplitted = userName.Split(@"\");
                    var domainName = loginSplitted.First();
                    adUserName = loginSplitted.Last() + "@" + domainName;
                    searchEntry = $"userPrincipalName={EscapeLdapFilterValue(adUserName)}";
                }
                else
                {
                    // case when user tries to login using UserName like username
                    adUserName = userName + "@" + settings.Domain;
                    searchEntry = $"sAMAccountName={EscapeLdapFilterValue(userName)}";
                }

                string[] attributesToReturn = { "objectGuid" };

                LdapAuth retVal = new LdapAuth();
                using var connection = GetLdapConnection(settings);
                try
                {
                    _logger.LogInformation($"LDAP VALID Connect");
                    connection.Connect(settings.Server, settings.Port);
                    _logger.LogInformation($"LDAP VALID Connected");
                    _logger.LogInformation($"LDAP VALIDBind");
                    // A wrong password makes Bind throw, so control jumps to the catch and the
                    // default LdapAuth is returned with Authenticated never set.
                    connection.Bind(adUserName, passwd);
                    _logger.LogInformation($"LDAP VALID Binded");
                    if (connection.Bound)
                    {
                        var constraints = connection.SearchConstraints;
                        constraints.ReferralFollowing = true;
                        connection.Constraints = constraints;

                        // An empty base DN starts the search at the directory root, which is how a
                        // global catalog query covers more than one domain.
                        string domainDN = settings.UseAdGlobalCatalog ? string.Empty : GetDomainDN(settings.Domain);

                        var lsc = connection.Search(
                                domainDN,
                                Novell.Directory.Ldap.LdapConnection.ScopeSub,
                                searchEntry,
                                attributesToReturn,
                                false,
                                (Novell.Directory.Ldap.LdapSearchConstraints)null
                                );

                        if (lsc.HasMore())
                        {
                            Novell.Directory.Ldap.LdapEntry nextEntry = lsc.Next();
                            string value = nextEntry.GetAttribute("objectGuid").StringValue;
                            if (value is not null)
                            {
                                // Authenticated and ProviderKey are set together, so a caller
                                // seeing Authenticated true also gets the hex objectGuid key.
                                retVal.Authenticated = true;
                                retVal.ProviderKey = ExtractSinglePropertyValueFromByteArray(System.Text.Encoding.ASCII.GetBytes(value));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError($"LDAP VALID error {ex}");
                }
                return retVal;
            });
        }
        public async Task<string> GetAdUserProviderKeyAsync(string userName)
        {
            var settings = await GetSettingsAsync();

            return await Task.Run(() =>
            {
                // Null or empty names return null before any connection is opened.
                if (string.IsNullOrEmpty(userName))
                {
                    return null;
                }

                var attributesToReturn = new[] { "objectGuid"};
                string searchEntry;
                if (userName.Contains(@"\"))
                {
                    // case when user tries to login using Domain\\UserName notation
                    var loginSplitted = userName.Split(@"\");
                    var domainName = loginSplitted.First();
                    var adUserName = loginSplitted.Last() + "@" + domainName;
                    // Like the sAMAccountName branch below, the UPN is matched exactly.
                    var fixedUserName = EscapeLdapFilterValue(adUserName);
                    searchEntry = $"userPrincipalName={fixedUserName}";
                }
                else
                {
                    // case when user tries to login using UserName like username
                    searchEntry = $"sAMAccountName={EscapeLdapFilterValue(userName)}";
                }

                using var connection = GetLdapConnection(settings);
                try
                {
                    _logger.LogInformation($"LDAP Connect: AD user existence checking");
                    connection.Connect(settings.Server, settings.Port);
                    _logger.LogInformation($"LDAP Connected: AD user existence checking");
                    _logger.LogInformation($"LDAP Binding: AD user existence checking");
                    // Uses the service account, like CheckIfAdUserExistsAsync, so only the
                    // existence of the account is checked and no user password is involved.
                    connection.Bind(settings.User + "@" + settings.Domain, settings.Password);
                    _logger.LogInformation($"LDAP Binded: AD user existence checking");
                    if (connection.Bound)
                    {
                        var constraints = connection.SearchConstraints;
                        constraints.ReferralFollowing = true;
                        connection.Constraints = constraints;

                        // Unlike CheckIfAdUserExistsAsync, this lookup follows UseAdGlobalCatalog
                        // when choosing the search base.
                        var domainDN = settings.UseAdGlobalCatalog ? string.Empty : GetDomainDN(settings.Domain);

                        var lsc = connection.Search(
                            domainDN,
                            Novell.Directory.Ldap.LdapConnection.ScopeSub,
                            searchEntry,
                            attributesToReturn,
                            false,
                            (Novell.Directory.Ldap.LdapSearchConstraints)null
                            );

                        if (lsc.HasMore())
                        {
                            Novell.Directory.Ldap.LdapEntry nextEntry = lsc.Next();
                            var value = nextEntry.GetAttribute("objectGuid").StringValue;
                            if (value is not null)
                            {
                                return ExtractSinglePropertyValueFromByteArray(System.Text.Encoding.ASCII.GetBytes(value));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError($"LDAP Error (AD user existence checking): {{ex}}", ex.Message);
                }
                return null; //no user match
            });
        }

        public async Task<Dictionary<string, string>> GetActiveDirectoryUsersAsync(string filterString = null)
        {
            var settings = await GetSettingsAsync();

            return await Task.Run(() =>
            {
                // With no filter every account matches. Otherwise the escaped text is wrapped in
                // wildcards, so "jdoe" becomes "*jdoe*".
                if (string.IsNullOrEmpty(filterString))
                {
                    filterString = "*";
                }
                else
                {
                    filterString = $"*{EscapeLdapFilterValue(filterString)}*";
                }

                // Underscores and dots are also treated as wildcards, so "j.doe" becomes
                // "*j*doe*". Escaping never produces these characters, so only the user's own ones
                // change.
                var fixedFilterString = filterString.Replace("_", "*").Replace(".", "*");

                var coll = new Dictionary<string, string>();

                // The negated clause tests userAccountControl with a bitwise AND against 2 and
                // drops entries where that bit is set, which Active Directory uses to mark
                // disabled accounts.
                var strUsersFilter = string.Format("(&(sAMAccountName={0})(objectClass={1})(!(useraccountcontrol:1.2.840.113556.1.4.803:=2)))", fixedFilterString, ADUsersObjectClass);
                var attributesToReturn = new[] { "objectGuid", "sAMAccountName", "userPrincipalName" };

                using var connection = GetLdapConnection(settings);
                try
                {
                    _logger.LogInformation($"LDAP Connect: AD users search");
                    connection.Connect(settings.Server, settings.Port);
                    _logger.LogInformation($"LDAP Connected: AD users search");
                    _logger.LogInformation($"LDAP Binding: AD users search");
                    // Bind with LDAP protocol version 3
                    connection.Bind(3, settings.User + "@" + settings.Domain, settings.Password);
                    _logger.LogInformation($"LDAP Binded: AD users search");
                    // A failed bind check returns the empty dictionary without searching.
                    if (!connection.Bound)
                    {
                        return coll;
                    }

                    var constraints = connection.SearchConstraints;
                    constraints.ReferralFollowing = true;
                    connection.Constraints = constraints;

                    var domainDN = settings.UseAdGlobalCatalog ? string.Empty : GetDomainDN(settings.Domain);

                    var lsc = connection.Search(
                        domainDN,
                        Novell.Directory.Ldap.LdapConnection.ScopeSub,
                        strUsersFilter,
                        attributesToReturn,
                        false,
                        (Novell.Directory.Ldap.LdapSearchConstraints)null);

                    while (lsc.HasMore())
                    {
                        // The inner catch skips any entry that throws, such as one missing
                        // sAMAccountName or one whose GUID key is already in the dictionary, so
                        // one bad entry does not end the listing.
                        try
                        {
                            Novell.Directory.Ldap.LdapEntry nextEntry = lsc.Next();
                            var value = nextEntry.GetAttribute("objectGuid").StringValue;
                            var samAccountName = nextEntry.GetAttribute("sAMAccountName").StringValue;
                            var userPrincipalName = nextEntry.GetAttribute("userPrincipalName")?.StringValue;
                            var domainName = userPrincipalName != null && userPrincipalName.Contains("@") ? userPrincipalName.Split("@").Last() : null;
                            if (value is not null)
                            {
                                var userObjectGuid = ExtractSinglePropertyValueFromByteArray(System.Text.Encoding.ASCII.GetBytes(value));
                                coll.Add(userObjectGuid, domainName != null ? domainName + @"\" + samAccountName : samAccountName);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError($"LDAP Error (AD users search): {{ex}}", ex.Message);
                }
                return coll;
            });
        }

        /// <summary>
        /// Replaces the filter metacharacters backslash, star, parentheses and NUL with their
        /// backslash-hex forms, so "a*b" becomes "a\2ab" and matches a literal star instead of
        /// acting as a wildcard.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            var sb = new System.Text.StringBuilder(value.Length);
            foreach (var c in value)
            {
                switch (c)
                {
                    case '\\': sb.Append(@"\5c"); break;
                    case '*': sb.Append(@"\2a"); break;
                    case '(': sb.Append(@"\28"); break;
                    case ')': sb.Append(@"\29"); break;
                    case '\0': sb.Append(@"\00"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Turns each byte into two uppercase hex digits, so the bytes 0x0A, 0xFF give "0AFF".
        /// Callers pass the ASCII bytes of the attribute's string value.
        /// </summary>
        private static string ExtractSinglePropertyValueFromByteArray(byte[] value)
        {
            string BuildOctString(byte[] bytes)
            {
                System.Text.StringBuilder os = new();
                for (var i = 0; i < bytes.Length; i++)
                {
                    os.Append(bytes[i].ToString("X2"));
                }
                return os.ToString();
            }

            return BuildOctString(value);
        }

        public async Task<List<string>> GetActiveDirectoryUsersByGroupAsync(string group)
        {
            var settings = await GetSettingsAsync();

            return await Task.Run(() =>
            {
                // "CORP\Admins" searches for cn "Admins" below "dc=CORP". A name without a
                // backslash is searched from the default base, and with several backslashes only
                // the second segment is used as the name.
                var splittedParams = group.Split('\\');
                var samAccName = splittedParams.Length > 1 ? splittedParams[1] : group;

                var customSearchBase = splittedParams.Length > 1 ? GetDomainDN(splittedParams[0]) : null;

                // The first DN returned is used. If no group matches, an empty list is returned
                // without a member query.
                var groupDN = FindAll(settings, string.Format("(&(objectCategory={0})(cn={1}))", ADGroupsObjectClass, EscapeLdapFilterValue(samAccName)), "distinguishedName", customSearchBase: customSearchBase).FirstOrDefault();
                if (groupDN == null)
                {
                    return new List<string>();
                }
                return FindAll(settings, string.Format("(&(objectClass={0})(memberOf={1})(!(useraccountcontrol:1.2.840.113556.1.4.803:=2)))", ADUsersObjectClass, EscapeLdapFilterValue(groupDN)), "userPrincipalName").Where(s => s.Contains('@')).Select(s => s[(s.IndexOf('@') + 1)..] + @"\" + s[0..s.IndexOf('@')]).ToList();
            });
        }

        public async Task<List<string>> GetAdGroupsAsync(string filter)
        {
            var settings = await GetSettingsAsync();

            return await Task.Run(() =>
            {
                // An empty filter lists every group, and any other text is escaped and wrapped in
                // wildcards.
                if (string.IsNullOrEmpty(filter))
                {
                    filter = "*";
                }
                else
                {
                    filter = $"*{EscapeLdapFilterValue(filter)}*";
                }

                // Paging stops once 5000 entries have been counted. That check runs after a whole
                // page, so up to one more page of results can be included.
                var findAll = FindAll(settings, string.Format("(&(objectClass={0})(sAMAccountName={1}))", ADGroupsObjectClass, filter), "distinguishedName", searchSizeLimit: 5000);
                var retVal = new List<string>();
                foreach (var distinguishedName in findAll)
                {
                    retVal.Add(GetFullAdName(distinguishedName));
                }
                return retVal;
            });
        }

        /// <summary>
        /// "CN=Admins,OU=Groups,DC=corp,DC=local" gives "corp.local\Admins". Each part keeps only
        /// its text after the first '=', and the OU parts are ignored.
        /// </summary>
        private string GetFullAdName(string distinguishedName)
        {
            var parts = distinguishedName.Split(',');
            var groupName = parts.FirstOrDefault(p => p.Trim().StartsWith("CN=", StringComparison.OrdinalIgnoreCase))?.Split('=')[1];
            var groupDomain = string.Join(".", parts.Where(p => p.Trim().StartsWith("DC=", StringComparison.OrdinalIgnoreCase)).Select(p => p.Split('=')[1]));

            return groupDomain + @"\" + groupName;
        }

        /// <summary>
        /// Returns the first value of one attribute from every matching entry, across all pages.
        /// Bind and request errors are not caught here and reach the caller's task.
        /// </summary>
        private List<string> FindAll(LdapSettings settings, string filter, string attribute, int searchSizeLimit = 0, string customSearchBase = null)
        {
            var ldapConnection = new LdapConnection(new LdapDirectoryIdentifier(settings.Server, settings.Port))
            {
                AuthType = AuthType.Basic,
                Timeout = TimeSpan.FromSeconds(60),
            };
            // This path uses System.DirectoryServices.Protocols with Basic authentication and does
            // not chase referrals, unlike the Novell searches, which follow them.
            ldapConnection.SessionOptions.SecureSocketLayer = settings.SslEnabled;
            ldapConnection.SessionOptions.ProtocolVersion = 3; // Set the LDAP version to 3 so as to allow paginated searches...
            ldapConnection.SessionOptions.ReferralChasing = ReferralChasingOptions.None;

            using var connection = ldapConnection;

            var credential = new NetworkCredential(settings.User + "@" + settings.Domain, settings.Password);
            _logger.LogInformation($"LDAP Binding: Search");
            connection.Bind(credential);
            _logger.LogInformation($"LDAP Binded: Search");
            // A caller-supplied base wins. Otherwise the root is used for a global catalog and the
            // configured domain's DN is used in every other case.
            var adCustomSearchBase = customSearchBase;
            if (customSearchBase == null)
            {
                adCustomSearchBase = settings.UseAdGlobalCatalog ? string.Empty : GetDomainDN(settings.Domain);
            }
            var returnList = new List<string>();
            PageResultRequestControl pageRequestControl = new PageResultRequestControl(1000); //size of the page
            // The DomainScope option asks the server to keep the search within one domain, without
            // generating referrals.
            SearchOptionsControl searchOptionsControl = new SearchOptionsControl(System.DirectoryServices.Protocols.SearchOption.DomainScope);
            var searchRequest = new SearchRequest(adCustomSearchBase, filter, System.DirectoryServices.Protocols.SearchScope.Subtree, new[] { attribute })
            {
                SizeLimit = 1000 //maximum number of items to return per page request, this value will be overriden by server side limits if the server side limit is smaller 
            };
            searchRequest.Controls.Add(pageRequestControl);
            searchRequest.Controls.Add(searchOptionsControl);
            var morePages = false;
            var currentResultCount = 0;
            do
            {
                var response = (SearchResponse)connection.SendRequest(searchRequest);
                foreach (SearchResultEntry resultEntry in response.Entries)
                {
                    try
                    {
                        // Entries lacking the attribute are skipped. Byte array values are decoded
                        // as UTF-8 so that the result is always a list of strings.
                        if (resultEntry.Attributes.Contains(attribute))
                        {
                            var item = resultEntry.Attributes[attribute][0];
                            if (item is string stringValue)
                            {
                                returnList.Add(stringValue);
                            }
                            else if (item is byte[] byteArrayValue)
                            {
                                returnList.Add(System.Text.Encoding.UTF8.GetString(byteArrayValue));
                            }
                        }
                    }
                    catch
                    {
                        continue;
                    }
                }

                var pageResponse = response.Controls.OfType<PageResultResponseControl>().FirstOrDefault();
                if (pageResponse != null)
                {
                    // The server's cookie is copied into the request control so that the next
                    // SendRequest of the same request fetches the following page.
                    pageRequestControl.Cookie = pageResponse.Cookie;
                }

                // morePages being true ends the loop. That happens when the server sends no page
                // control or an empty cookie, which means the last page was read.
                morePages = pageResponse == null || pageRequestControl.Cookie.Length == 0;
                currentResultCount += response.Entries?.Count ?? 0;
                // searchSizeLimit counts entries across all pages; 0 means no limit.
                if (searchSizeLimit > 0 && currentResultCount >= searchSizeLimit)
                {
                    morePages = true;
                }
            } while (!morePages);
            return returnList;
        }

        /// <summary>
        /// Without SSL a plain Novell connection is returned. With SSL, server certificates are
        /// checked through SslHandler.
        /// </summary>
        private Novell.Directory.Ldap.LdapConnection GetLdapConnection(LdapSettings settings)
        {
            if (!settings.SslEnabled)
            {
                return new Novell.Directory.Ldap.LdapConnection();
            }

            var ldapCnOptions = new Novell.Directory.Ldap.LdapConnectionOptions();
            ldapCnOptions.ConfigureRemoteCertificateValidationCallback(SslHandler);

            return new Novell.Directory.Ldap.LdapConnection(ldapCnOptions) { SecureSocketLayer = true };
        }

        private static bool SslHandler(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // The certificate is accepted only when the platform reports no policy errors, so name
            // mismatches or untrusted chains make the TLS setup fail.
            return sslPolicyErrors == SslPolicyErrors.None;
        }
        /// <summary>
        /// "corp.example.com" becomes "dc=corp,dc=example,dc=com". Empty labels are skipped, so
        /// "a..b" gives "dc=a,dc=b", and an empty domain gives an empty base.
        /// </summary>
        private string GetDomainDN(string domain)
        {

            var resultString = string.Empty;

            domain.Split('.').Where(splittedDomain => !string.IsNullOrWhiteSpace(splittedDomain)).ToList().ForEach(splittedDomain =>
                    {
                        if (!string.IsNullOrEmpty(resultString))
                        {
                            resultString += ",";
                        }

                        resultString += "dc=" + splittedDomain;
                    }
             );

            return resultString;
        }
    }
}
