/*
 * Declares CRUD for per-account mail protocol settings, lookup by account or by account plus
 * protocol type, and recording of a last connection time.
 */
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IMailAccountProtocolService
    {
        Task<List<MailAccountSettingsProtocol>> GetByMailAccountIdAsync(long mailAccountId);
        Task<MailAccountSettingsProtocol> GetByIdAsync(long id);
        /// <summary>
        /// Combines an account id with a MailProtocols value to select a single entry.
        /// </summary>
        Task<MailAccountSettingsProtocol> GetByTypeAsync(long mailAccountId, MailProtocols protocolType);
        Task<long> CreateAsync(MailAccountSettingsProtocol protocol);
        Task UpdateAsync(MailAccountSettingsProtocol protocol);
        Task DeleteAsync(long id);
        /// <summary>
        /// Takes the protocol entry id and the DateTime to store.
        /// </summary>
        Task UpdateLastConnectionAsync(long id, DateTime lastConnection);
    }
}
