using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    /// <summary>
    /// Checks reachability of mail servers per protocol and returns one string per protocol.
    /// </summary>
    public interface IMailServerConnectivityService
    {
        /// <summary>
        /// Checks the connectivity of the mail provider to the mail server
        /// </summary>
        Task<Dictionary<MailProtocols,string>> CheckConnectivityAsync(MailAccountSettings mailAccount, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Checks one protocol only and returns its string result.
        /// </summary>
        Task<string> CheckConnectivityAsync(MailAccountSettings mailAccount, MailProtocols protocol, System.Threading.CancellationToken cancellationToken = default);
    }
}
