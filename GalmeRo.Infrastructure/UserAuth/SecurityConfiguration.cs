/*
 * Carries authentication, password and session settings as plain properties, except
 * WindowsAutoLogon, which is derived from other values.
 */
using GalmeRo.Common.Enums;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace GalmeRo.Infrastructure.UserAuth
{
    public class SecurityConfiguration
    {
        public bool DisableDefaultAuthentication { get; set; }
        public bool ActiveDirectoryOnly { get; set; }
        /// <summary>
        /// True only when ActiveDirectoryOnly and AutoLogon are both set and the process runs on
        /// Windows. For example, with ActiveDirectoryOnly true and the default AutoLogon, it is
        /// false on Linux.
        /// </summary>
        public bool WindowsAutoLogon => ActiveDirectoryOnly && AutoLogon && RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        public List<AuthenticationMethod> AuthenticationType { get; set; }
        public bool AutoLogon { get; set; } = true;
        public int SessionActivityTimeoutMinutes { get; set; }
        public int PasswordExpirationDays { get; set; }
        public int PasswordHistoryLength { get; set; }
        public int UserLockoutMinutes { get; set; }
        public int MaxFailedLoginAttempts { get; set; }
        public int InactiveDays { get; set; }
        public string CheckCronInterval { get; set; }
        public bool OnlyOneRoleForUser { get; set; }
        /// <summary>
        /// The defaults are 1440 minutes (one day) here and 14400 minutes (ten days) below. Integer
        /// settings that are never set stay 0, and AuthenticationType stays null.
        /// </summary>
        public int ExpirationTimeMinutes { get; set; } = 1440;
        public int MaxAgeMinutes { get; set; } = 14400;
        public int AuthorizationCodeLifetimeSeconds { get; set; }
    }
}
