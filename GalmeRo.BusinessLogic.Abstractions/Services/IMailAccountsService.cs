using GalmeRo.Common.Models.Entities;
using System.Threading.Tasks;


namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    /// <summary>
    /// Read-only lookups of mail accounts used by mail features.
    /// </summary>
    public interface IMailAccountsService
    {
        /// <summary>
        /// Retrieves set of default parameters for connecting to IMAP.
        /// </summary>
        /// <returns>MailAccountSettings</returns>
        Task<MailAccountSettings> GetDefaultAsync();

        /// <summary>
        /// Retrieves options for mail connection by their ID.
        /// </summary>
        /// <returns>MailAccountSettings</returns>
        Task<MailAccountSettings> GetByIdAsync(long id);

        /// <summary>
        /// Retrieves the list of mail settings by a set of IDs
        /// </summary>
        /// <returns>MailAccountSettings</returns>
        Task<MailAccountSettings[]> GetListByIdAsync(long[] ids);

        /// <summary>
        /// Checks the existence of at least one email account with IMAP support.
        /// </summary>
        /// <returns>True if exists, otherwise false.</returns>
        Task<bool> CheckImapSettingsExistsAsync();
    }
}
