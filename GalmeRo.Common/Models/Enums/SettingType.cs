/*
 * Keys for stored application settings. Email and Active Directory keys carry a Category attribute
 * naming their group, readable through System.ComponentModel, while the other keys have no
 * category. Members take implicit values counted from SmtpHost at zero, so inserting or reordering
 * a key renumbers every key after it and would mismatch any value already stored by number.
 */
using System.ComponentModel;
using GalmeRo.Common.Constants;

namespace GalmeRo.Common.Models.Enums;

public enum SettingType
{
    [Category(Settings.EMAIL_CATEGORY)] SmtpHost,
    [Category(Settings.EMAIL_CATEGORY)] SmtpPort,
    [Category(Settings.EMAIL_CATEGORY)] EnableSsl,
    [Category(Settings.EMAIL_CATEGORY)] EmailUsername,
    [Category(Settings.EMAIL_CATEGORY)] EmailPassword,
    [Category(Settings.EMAIL_CATEGORY)] ImapHost,
    [Category(Settings.EMAIL_CATEGORY)] ImapPort,

    /// <summary>
    /// Per-protocol SMTP and IMAP credential and SSL keys, next to the shared ones above.
    /// </summary>
    [Category(Settings.EMAIL_CATEGORY)] UseDifferentEmailCredentials,
    [Category(Settings.EMAIL_CATEGORY)] SmtpEmailUsername,
    [Category(Settings.EMAIL_CATEGORY)] SmtpEmailPassword,
    [Category(Settings.EMAIL_CATEGORY)] ImapEmailUsername,
    [Category(Settings.EMAIL_CATEGORY)] ImapEmailPassword,
    [Category(Settings.EMAIL_CATEGORY)] SmtpEnableSsl,
    [Category(Settings.EMAIL_CATEGORY)] ImapEnableSsl,
    [Category(Settings.EMAIL_CATEGORY)] UseAnonymousSmtpAuthentication,
    [Category(Settings.EMAIL_CATEGORY)] UseSmtpAdjustments,
    [Category(Settings.EMAIL_CATEGORY)] UseImapAdjustments,
    [Category(Settings.EMAIL_CATEGORY)] Email,
    [Category(Settings.EMAIL_CATEGORY)] SmtpEmail,
    [Category(Settings.EMAIL_CATEGORY)] ImapEmail,
    /// <summary>
    /// These six keys have no Category attribute.
    /// </summary>
    NotifyAboutRobotErrors,
    AdMinimumFilterLength,
    DefaultDataQueueItemAwaitingTime,
    CsvExportRecordsLimit,
    MaintenanceMode,
    ADGroupsSynchronization,
    /// <summary>
    /// The mail account ids and Office 365 keys are email-category keys even though they follow
    /// uncategorized ones.
    /// </summary>
    [Category(Settings.EMAIL_CATEGORY)] BaseSmtpMailAccountId,
    [Category(Settings.EMAIL_CATEGORY)] BaseImapMailAccountId,
    [Category(Settings.EMAIL_CATEGORY)] DifferentSmtpMailAccountId,
    [Category(Settings.EMAIL_CATEGORY)] DifferentImapMailAccountId,
    [Category(Settings.EMAIL_CATEGORY)] UseOffice365,
    [Category(Settings.EMAIL_CATEGORY)] Office365TenantId,
    [Category(Settings.EMAIL_CATEGORY)] Office365ClientId,
    [Category(Settings.EMAIL_CATEGORY)] Office365ClientSecret,
    [Category(Settings.EMAIL_CATEGORY)] Office365UserObjectId,
    [Category(Settings.EMAIL_CATEGORY)] Office365UserEmail,
    SoftStopTask,
    
    /// <summary>
    /// LDAP, Kerberos and Active Directory keys share the ActiveDirectoryCategory group.
    /// </summary>
    [Category(Settings.ActiveDirectoryCategory)] LdapEnabled,
    [Category(Settings.ActiveDirectoryCategory)] LdapController,
    [Category(Settings.ActiveDirectoryCategory)] LdapPort,
    [Category(Settings.ActiveDirectoryCategory)] LdapSslEnabled,
    [Category(Settings.ActiveDirectoryCategory)] LdapBindingId,
    [Category(Settings.ActiveDirectoryCategory)] LdapBindingSecret,
    [Category(Settings.ActiveDirectoryCategory)] LdapDomain,
    [Category(Settings.ActiveDirectoryCategory)] KerberosEnabled,
    [Category(Settings.ActiveDirectoryCategory)] KerberosKeytabPath,
    [Category(Settings.ActiveDirectoryCategory)] RequireFullAdUserName,
    [Category(Settings.ActiveDirectoryCategory)] ActiveDirectoryEnabled,
    [Category(Settings.ActiveDirectoryCategory)] UseAdGlobalCatalog,
    [Category(Settings.ActiveDirectoryCategory)] TurnOffAdUserLockoutProtection,
    /// <summary>
    /// EmergencyStopDelay and the two keys after it carry no category either.
    /// </summary>
    EmergencyStopDelay,

    UseCsvExportRecordsLimit,

    MaxQueueItemExecutionTime
}
