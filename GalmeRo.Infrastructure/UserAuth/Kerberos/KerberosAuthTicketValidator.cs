/*
 * Turns a Kerberos ticket string into a claims identity, using keys loaded from a keytab file.
 */
using Kerberos.NET;
using Kerberos.NET.Crypto;
using System;
using System.IO;
using System.Security.Principal;
using System.Threading.Tasks;

namespace GalmeRo.Infrastructure.UserAuth.Kerberos
{
    public class KerberosAuthTicketValidator
    {
        /// <summary>
        /// Returns null without touching the file when either argument is null or empty. Otherwise
        /// the keytab is read again on every call, and read or authentication errors pass to the
        /// caller.
        /// </summary>
        public virtual async Task<System.Security.Claims.ClaimsIdentity> Validate(string ticket, string keytabPath)
        {
            if (!string.IsNullOrEmpty(ticket) && !string.IsNullOrEmpty(keytabPath))
            {
                var keyTable = new KeyTable(await File.ReadAllBytesAsync(keytabPath));
                var authenticator = new KerberosAuthenticator(keyTable);
                return await authenticator.Authenticate(ticket);
            }

            return null;
        }
    }
}
