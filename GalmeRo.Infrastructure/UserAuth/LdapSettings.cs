/*
 * Holds LDAP connection settings as a record whose values are set only at initialization. Strings
 * default to empty and Port to 389, the standard plain LDAP port. Turning on SslEnabled does not
 * change Port.
 */
using System.ComponentModel.Design;

namespace GalmeRo.Infrastructure.UserAuth
{
    internal sealed record LdapSettings
    {
        public bool Enabled { get; init; }
        public bool RequireFullAdUserName { get; init; }      
        public bool UseAdGlobalCatalog { get; init; }
        public string Server { get; init; } = string.Empty;
        public int Port { get; init; } = 389;
        public bool SslEnabled { get; init; }
        public string User { get; init; } = string.Empty;
        public string Password { get; init; } = string.Empty;
        public string Domain { get; init; } = string.Empty;
    }
}
