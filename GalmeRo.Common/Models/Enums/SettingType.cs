using System.ComponentModel;

namespace GalmeRo.Common.Models.Enums;

/// <summary>
/// Values follow declaration order, and members are appended rather than grouped by topic, so
/// inserting one shifts every later value. The Category attribute groups the settings independently
/// of that order.
/// </summary>
public enum SettingType
{
    [Category("Email")] SmtpHost,
    [Category("Email")] SmtpPort,
    [Category("Email")] EnableSsl,
    [Category("Email")] EmailUsername,
    [Category("Email")] EmailPassword,
    [Category("Email")] ImapHost,
    [Category("Email")] ImapPort,

    [Category("Email")] UseDifferentEmailCredentials,
    [Category("Email")] SmtpEmailUsername,
    [Category("Email")] SmtpEmailPassword,
    [Category("Email")] ImapEmailUsername,
    [Category("Email")] ImapEmailPassword,
    [Category("Email")] SmtpEnableSsl,
    [Category("Email")] ImapEnableSsl,
    [Category("Email")] UseAnonymousSmtpAuthentication,
    [Category("Email")] UseSmtpAdjustments,
    [Category("Email")] UseImapAdjustments,
    [Category("Email")] Email,
    [Category("Email")] SmtpEmail,
    [Category("Email")] ImapEmail,
    /// <summary>
    /// Uncategorized settings sit between the Email groups, so their values depend on this exact
    /// position.
    /// </summary>
    NotifyAboutRobotErrors,
    AdMinimumFilterLength,
    DefaultDataQueueItemAwaitingTime,
    CsvExportRecordsLimit,
    MaintenanceMode,
    ADGroupsSynchronization,
    /// <summary>
    /// These Email settings come after general ones. Moving them up would renumber everything
    /// below.
    /// </summary>
    [Category("Email")] BaseSmtpMailAccountId,
    [Category("Email")] BaseImapMailAccountId,
    [Category("Email")] DifferentSmtpMailAccountId,
    [Category("Email")] DifferentImapMailAccountId,
    [Category("Email")] UseOffice365,
    [Category("Email")] Office365TenantId,
    [Category("Email")] Office365ClientId,
    [Category("Email")] Office365ClientSecret,
    [Category("Email")] Office365UserObjectId,
    [Category("Email")] Office365UserEmail,
    SoftStopTask,
    
    /// <summary>
    /// ActiveDirectory settings carry their own category but share the same running numbering.
    /// </summary>
    [Category("ActiveDirectory")] LdapEnabled,
    [Category("ActiveDirectory")] LdapController,
    [Category("ActiveDirectory")] LdapPort,
    [Category("ActiveDirectory")] LdapSslEnabled,
    [Category("ActiveDirectory")] LdapBindingId,
    [Category("ActiveDirectory")] LdapBindingSecret,
    [Category("ActiveDirectory")] LdapDomain,
    [Category("ActiveDirectory")] KerberosEnabled,
    [Category("ActiveDirectory")] KerberosKeytabPath,
    [Category("ActiveDirectory")] RequireFullAdUserName,
    [Category("ActiveDirectory")] ActiveDirectoryEnabled,
    [Category("ActiveDirectory")] UseAdGlobalCatalog,
    [Category("ActiveDirectory")] TurnOffAdUserLockoutProtection,
    EmergencyStopDelay,

    /// <summary>
    /// Last member. New settings should go after it.
    /// </summary>
    UseCsvExportRecordsLimit,

    MaxQueueItemExecutionTime
}
