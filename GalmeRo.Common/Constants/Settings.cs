/*
 * Holds display labels for settings, plus shared mail and directory constants. SettingsNames maps
 * each listed SettingType member name, and the Email category key, to its label.
 * MailAccountSettingTypes picks the four settings whose names end in MailAccountId. The remaining
 * constants fix numbers for SMTP, LDAP and Active Directory searches.
 */
using System.Collections.Generic;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.Constants;

public static class Settings
{
    /// <summary>
    /// The getter builds a new dictionary on every access. Callers may change the result freely,
    /// but each read pays for the allocation. Keys come from nameof, so renaming a SettingType
    /// member keeps this table in step. Keys compare case-sensitively, so "smtpHost" finds nothing.
    /// </summary>
    public static Dictionary<string, string> SettingsNames
    {
        get
        {
            // The collection initializer calls Add for each pair. A repeated key would throw
            // ArgumentException on every read of SettingsNames rather than once at startup.
            // Reading a SettingType that has no entry through the indexer throws
            // KeyNotFoundException; TryGetValue avoids that.
            return new Dictionary<string, string>
            {
                { nameof(SettingType.SmtpHost), "SMTP host" },
                { nameof(SettingType.SmtpPort), "SMTP port" },
                { nameof(SettingType.EnableSsl), "Enable SSL" },
                { nameof(SettingType.EmailUsername), "Login" },
                { nameof(SettingType.EmailPassword), "Password" },
                { nameof(SettingType.ImapHost), "IMAP host" },
                { nameof(SettingType.ImapPort), "IMAP port" },
                { nameof(SettingType.UseOffice365), "Use Office365" },
                { nameof(SettingType.Office365TenantId), "Tenant Id in Office365" },
                { nameof(SettingType.Office365ClientId), "Client Id in Office365" },
                { nameof(SettingType.Office365ClientSecret), "Client secret in Office365" },
                { nameof(SettingType.Office365UserObjectId), "User object Id in Office365" },
                { nameof(SettingType.Office365UserEmail), "User email in Office365" },
                { nameof(SettingType.UseDifferentEmailCredentials), "Use different email credentials for SMTP and IMAP" },
                { nameof(SettingType.SmtpEmailUsername), "SMTP login" },
                { nameof(SettingType.SmtpEmailPassword), "SMTP password" },
                { nameof(SettingType.ImapEmailUsername), "IMAP login" },
                { nameof(SettingType.ImapEmailPassword), "IMAP password" },
                { nameof(SettingType.SmtpEnableSsl), "Enable SSL for SMTP" },
                { nameof(SettingType.ImapEnableSsl), "Enable SSL for IMAP" },
                { nameof(SettingType.UseAnonymousSmtpAuthentication), "Use anonymous authentication for SMTP" },
                { nameof(SettingType.UseSmtpAdjustments), "Use SMTP" },
                { nameof(SettingType.UseImapAdjustments), "Use IMAP" },
                { EMAIL_CATEGORY, EMAIL_CATEGORY },
                { nameof(SettingType.SmtpEmail), "SMTP email" },
                { nameof(SettingType.ImapEmail), "IMAP email" },
                { nameof(SettingType.NotifyAboutRobotErrors), "Notify about robot errors by email" },
                { nameof(SettingType.AdMinimumFilterLength), "Minimum number of characters to start getting Active Directory user list" },
                { nameof(SettingType.DefaultDataQueueItemAwaitingTime), "Maximum time of execution of the data queue item (hours)" },
                { nameof(SettingType.CsvExportRecordsLimit), "CSV records limit" },
                { nameof(SettingType.MaintenanceMode), "Maintenance Mode" },
                { nameof(SettingType.ADGroupsSynchronization), "ActiveDirectory groups synchronization" },
                { nameof(SettingType.BaseSmtpMailAccountId), "Base SMTP mail account" },
                { nameof(SettingType.BaseImapMailAccountId), "Base IMAP mail account" },
                { nameof(SettingType.DifferentSmtpMailAccountId), "Custom SMTP mail account" },
                { nameof(SettingType.DifferentImapMailAccountId), "Custom IMAP mail account" },
                { nameof(SettingType.SoftStopTask), "Soft stop" },
                { nameof(SettingType.LdapEnabled), "Ldap enabled" },
                { nameof(SettingType.LdapController), "Ldap controller" },
                { nameof(SettingType.LdapPort), "Ldap port" },
                { nameof(SettingType.LdapSslEnabled), "Ldaps enabled" },
                { nameof(SettingType.LdapBindingId), "Ldap binding id" },
                { nameof(SettingType.LdapBindingSecret), "Ldap binding secret" },
                { nameof(SettingType.LdapDomain), "Ldap domain" },
                { nameof(SettingType.KerberosEnabled), "Kerberos enabled" },
                { nameof(SettingType.KerberosKeytabPath), "Kerberos keytab path" },
                { nameof(SettingType.RequireFullAdUserName), "Require full Active Directory user name" },
                { nameof(SettingType.UseAdGlobalCatalog), "Use Global Catalog for LDAP requests" },
                { nameof(SettingType.ActiveDirectoryEnabled), "Active Directory enabled" },
                { nameof(SettingType.TurnOffAdUserLockoutProtection), "Turn off Active Directory user lockout protection" },
                { nameof(SettingType.EmergencyStopDelay), "The value of the emergency stop delay has been changed" },
                { nameof(SettingType.UseCsvExportRecordsLimit), "Use CSV export rows limit" },
            };
        }
    }

    /// <summary>
    /// The field is readonly but the array is not, so its elements can still be replaced at run
    /// time, and every reader would see the change.
    /// </summary>
    public static readonly SettingType[] MailAccountSettingTypes = new[]
    {
        SettingType.BaseImapMailAccountId,
        SettingType.BaseSmtpMailAccountId, 
        SettingType.DifferentImapMailAccountId,
        SettingType.DifferentSmtpMailAccountId
    };

    /// <summary>
    /// Also serves as both key and label in SettingsNames.
    /// </summary>
    public const string EMAIL_CATEGORY = "Email";
    /// <summary>
    /// 587 is the standard SMTP submission port.
    /// </summary>
    public const int SMTP_587 = 587;
    
    /// <summary>
    /// Category name for Active Directory settings, alongside EMAIL_CATEGORY.
    /// </summary>
    public const string ActiveDirectoryCategory = "ActiveDirectory";
    
    public const int LdapConnectionTimeout = 60;
    
    /// <summary>
    /// Version 3 is the current LDAP protocol version.
    /// </summary>
    public const int LdapProtocolVersion = 3;
    
    /// <summary>
    /// If both limits are applied to one paged search, 5000 entries are reached after 5 pages of
    /// 1000.
    /// </summary>
    public const int AdSearchSizeLimit = 5000;
    
    public const int AdSearchPageSize = 1000;
}
