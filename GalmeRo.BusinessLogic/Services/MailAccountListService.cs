/*
 * Reads and writes mail account settings through a master database factory, covering filtered
 * lists, paged and streamed list items, create, update, delete and choosing the default account.
 * The list paths share BuildQuery, which projects accounts to a flat model, applies a dynamic
 * filter string and an expression filter, then sorts. Protocol rows are fetched in a second query
 * for each page or batch and matched to accounts in memory. Writes encrypt passwords and the
 * Office365 client secret before saving, and updates keep stored encrypted values when the
 * incoming value is empty. Delete and SetDefault throw for accounts that a workflow references
 * through a mail account parameter source.
 */
using MailAuthenticationTypes = GalmeRo.Workflows.Contracts.Models.Enums.MailAuthenticationTypes;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.MailAccounts;
using GalmeRo.Common.Enums;
using GalmeRo.BusinessLogic.Exceptions;
using GalmeRo.Common.Exceptions;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.ViewModels.Lists;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Core.Data.Models;

namespace GalmeRo.BusinessLogic.Services;

public class MailAccountListService : IMailAccountListService
{
    /// <summary>
    /// Parameter sources through which a workflow refers to a mail account.
    /// </summary>
    private static readonly ParameterSourceTypes[] MailAccountSourceTypes =
        [ParameterSourceTypes.MailAccount, ParameterSourceTypes.SMTPMailAccount, ParameterSourceTypes.IMAPMailAccount];

    private readonly IMasterDatabaseFactory _db;
    private readonly IEncryptionService _encryptionService;

    public MailAccountListService(IMasterDatabaseFactory db, IEncryptionService encryptionService)
    {
        _db = db;
        _encryptionService = encryptionService;
    }

    /// <summary>
    /// With NotSet every account is returned. Otherwise the result holds Office365 accounts
    /// whatever their protocol rows are, plus any account that has a protocol row matching
    /// mailProtocol.
    /// </summary>
    public async Task<List<MailAccountSettings>> GetAllAsync(MailProtocols mailProtocol = MailProtocols.NotSet)
    {
        return await _db.QueryAsync<MailAccountSettings, List<MailAccountSettings>>(async query =>
        {
            if (mailProtocol != MailProtocols.NotSet)
            {
                query = query.Where(p => p.AuthenticationType == MailAuthenticationTypes.Office365 
                                         || p.Protocols.Any(p1 => p1.Protocol == mailProtocol));
            }
            return await query.ToListAsync();
        });
    }

    /// <summary>
    /// Both queries run in one transaction, so the referenced ids and the account list are read
    /// together.
    /// </summary>
    public async Task<List<MailAccountSettings>> GetNotUsedAsync(MailProtocols mailProtocol = MailProtocols.NotSet)
    {
        return await _db.RunInTransactionAsync(async db =>
        {
            // Collects ids referenced through any of the three mail source types. An id may appear
            // more than once, which does not change the Contains test below, and an empty list
            // excludes nothing.
            var usedIds = await db.QueryAsync<WorkflowParameterSourceReference, List<long>>(async query =>
            {
                return await query
                    .Where(p => MailAccountSourceTypes.Contains(p.ParameterSourceType))
                    .Select(p => p.ParameterSourceId)
                    .ToListAsync();
            });

            return await db.QueryAsync<MailAccountSettings, List<MailAccountSettings>>(async query =>
            {
                query = query.Where(p => !usedIds.Contains(p.Id));
                if (mailProtocol != MailProtocols.NotSet)
                {
                    // Same rule as GetAllAsync, except that protocols are compared by their
                    // integer values.
                    query = query.Where(p =>
                        p.AuthenticationType == MailAuthenticationTypes.Office365 ||
                        p.Protocols.Any(p => (int)p.Protocol == (int)mailProtocol));
                }
                return await query.ToListAsync();
            });
        });
    }

    /// <summary>
    /// Returns one page of list items together with the number of all matching accounts.
    /// </summary>
    public async Task<ListItemsResult<MailAccountListItem>> ListAsync(MailAccountListFilter filter, ListSortingModel[]? sorters, int skip, int take)
    {
        return await _db.QueryAsync<MailAccountSettings, ListItemsResult<MailAccountListItem>>(async query =>
        {
            var queryWithFilters = BuildQuery(query, filter, sorters);

            // The count is taken before Skip and Take, so it covers every filtered row. For
            // example, skip 20 and take 10 return accounts 21 to 30 in sort order while totalCount
            // still counts them all.
            var totalCount = await queryWithFilters.CountAsync();

            var mailAccounts = await queryWithFilters
                .Skip(skip)
                .Take(take)
                .ToListAsync();

            // Protocols are loaded only for the page's ids, then grouped to their account in
            // memory.
            var protocols = await LoadProtocolsAsync(mailAccounts.Select(x => x.Id));
            return new ListItemsResult<MailAccountListItem>(
                mailAccounts.Select(m => new MailAccountListItem(m, protocols.Where(p => p.MailAccountSettingsId == m.Id))).ToList(),
                totalCount);
        });
    }

    /// <summary>
    /// Buffers projected accounts in batches of 500, so protocols are loaded with one query per
    /// batch rather than one per account.
    /// </summary>
    public async IAsyncEnumerable<MailAccountListItem> StreamAsync(MailAccountListFilter filter, ListSortingModel[]? sorters)
    {
        const int batchSize = 500;
        var batch = new List<MailAccountModel>(batchSize);

        await foreach (var item in _db.StreamQueryAsync<MailAccountSettings, MailAccountModel>(query => BuildQuery(query, filter, sorters).AsAsyncEnumerable()))
        {
            batch.Add(item);
            // For example, 1,203 accounts give full batches of 500 and 500 inside the loop and a
            // remainder of 203 that is flushed after it.
            if (batch.Count < batchSize) continue;

            foreach (var listItem in await MapBatchAsync(batch))
                yield return listItem;
            // The list is reused for the next batch, so it is cleared only after every mapped item
            // has been yielded.
            batch.Clear();
        }

        // A count of zero means there were no rows or the last batch was exactly full and has
        // already been flushed.
        if (batch.Count <= 0) yield break;
        
        foreach (var listItem in await MapBatchAsync(batch))
            yield return listItem;
    }

    private async Task<List<MailAccountListItem>> MapBatchAsync(List<MailAccountModel> mailAccounts)
    {
        var protocols = await LoadProtocolsAsync(mailAccounts.Select(x => x.Id));
        return mailAccounts
            .Select(m => new MailAccountListItem(m, protocols.Where(p => p.MailAccountSettingsId == m.Id)))
            .ToList();
    }

    /// <summary>
    /// The ids are materialized into an array once so that the query can use them for its Contains
    /// test.
    /// </summary>
    private async Task<List<MailAccountProtocolModel>> LoadProtocolsAsync(IEnumerable<long> accountIds)
    {
        var ids = accountIds.ToArray();
        return await _db.QueryAsync<MailAccountSettingsProtocol, List<MailAccountProtocolModel>>(async query =>
        {
            return await query
                .Where(p => ids.Contains(p.MailAccountSettingsId))
                .Select(p => new MailAccountProtocolModel
                {
                    MailAccountSettingsId = p.MailAccountSettingsId,
                    Protocol = p.Protocol,
                    Login = p.Login,
                    Email = p.Email,
                    Host = p.Host,
                    Port = p.Port
                })
                .ToListAsync();
        });
    }

    /// <summary>
    /// The projection comes first, so the filter string and the sort fields refer to
    /// MailAccountModel property names such as AccessGroupName.
    /// </summary>
    private IQueryable<MailAccountModel> BuildQuery(IQueryable<MailAccountSettings> query, MailAccountListFilter filter, ListSortingModel[]? sorters)
    {
        var queryWithFilters = query
            .Select(p => new MailAccountModel
            {
                Id = p.Id,
                Name = p.Name,
                Login = p.Login,
                Email = p.Email,
                AuthenticationType = p.AuthenticationType,
                IsDefault = p.IsDefault,
                Description = p.Description,
                AccessGroupId = p.AccessGroupId,
                AccessGroupName = p.AccessGroup.Name,
                CreatedOn = p.CreatedOn,
                ModifiedOn = p.ModifiedOn
            });

        // The custom filter is a System.Linq.Dynamic.Core expression string. An empty or null
        // string adds no condition.
        var filterString = MailAccountListExpressionTextBuilder.GetCustomFilterString(filter);
        if (!string.IsNullOrEmpty(filterString))
            queryWithFilters = queryWithFilters.Where(filterString);

        // This runs before ToExpression, so whatever it changes on filter is reflected in the
        // expression that is applied next.
        filter.UpdateAccessGroupFastFilterFromGlobalFilter();
        queryWithFilters = queryWithFilters.Where(filter.ToExpression());

        // Without sorters the rows are ordered by Id, which gives Skip and Take a fixed order to
        // page through.
        queryWithFilters = sorters is null || sorters.Length == 0
            ? queryWithFilters.OrderBy(x => x.Id)
            : queryWithFilters.OrderBy(sorters.ToOrdering(MapSortingField));

        return queryWithFilters;
    }

    /// <summary>
    /// Maps field names from the client to model properties. For example, "accessGroup" becomes
    /// "AccessGroupName", while unknown names such as "id" pass through unchanged.
    /// </summary>
    private string MapSortingField(string field)
    {
        var sortingFieldMap = new Dictionary<string, string>
        {
            { "name", "Name" },
            { "login", "Login" },
            { "email", "Email" },
            { "isDefault", "IsDefault" },
            { "description", "Description" },
            { "accessGroup", "AccessGroupName" },
            { "createdOn", "CreatedOn" },
            { "modifiedOn", "ModifiedOn" }
        };

        return sortingFieldMap.TryGetValue(field, out var mappedField) ? mappedField : field;
    }
    
    public async Task<MailAccountSettings?> GetByIdAsync(long id)
    {
        return await _db.GetByIdAsync<MailAccountSettings>(id);
    }

    public async Task<MailAccountSettings> GetByIdOrThrowAsync(long id)
    {
        return await _db.GetByIdOrThrowAsync<MailAccountSettings>(id);
    }

    /// <summary>
    /// The account password, each protocol password and an Office365 client secret are encrypted in
    /// place on the passed entity before it is inserted. Empty values are stored as they are.
    /// </summary>
    public async Task<long> CreateAsync(MailAccountSettings settings)
    {
        settings.Password = await EncryptPasswordAsync(settings.Password);
        if (settings.Protocols != null)
        {
            foreach (var protocol in settings.Protocols)
            {
                protocol.Password = await EncryptPasswordAsync(protocol.Password);
            }
        }
        await EncryptExtendedSettingsClientSecretAsync(settings);
        return await _db.RunInTransactionAsync(async db =>
        {
            db.Insert(settings);
            await db.CommitAsync();
            // Id is read after the commit, once the insert has been saved.
            return settings.Id;
        });
    }

    /// <summary>
    /// The saved entity is loaded inside the transaction and throws when the id is missing.
    /// Incoming values are then merged onto it and committed.
    /// </summary>
    public async Task UpdateAsync(MailAccountSettings settings)
    {
        await _db.RunInTransactionAsync(async db =>
        {
            var savedSettings = await db.GetByIdOrThrowAsync<MailAccountSettings>(settings.Id);

            // This must run before Update, while savedSettings still holds the stored encrypted
            // values that the incoming empty passwords fall back to.
            await FillSavedPasswordsAsync(settings, savedSettings);
            savedSettings.Update(settings);

            await db.CommitAsync();
        });
    }

    /// <summary>
    /// A missing id is a no-op. An account that a workflow uses throws before Remove, so nothing is
    /// committed.
    /// </summary>
    public async Task DeleteAsync(long id)
    {
        await _db.RunInTransactionAsync(async db =>
        {
            var settings = await db.GetByIdAsync<MailAccountSettings>(id);
            if (settings == null)
                return;

            await CheckAndThrowIfUsedByWorkflowAsync(db, id);

            db.Remove(settings);
            await db.CommitAsync();
        });
    }

    /// <summary>
    /// If several accounts are flagged as default, no ordering decides which one is returned.
    /// </summary>
    public async Task<MailAccountSettings?> GetDefaultAsync()
    {
        return await _db.QueryAsync<MailAccountSettings, MailAccountSettings?>(async p => await p.Where(x => x.IsDefault).FirstOrDefaultAsync());
    }

    /// <summary>
    /// Throws when a workflow uses the account, then clears the default flag on every other account
    /// before flagging this one. When no account has this id, the other flags are still cleared and
    /// committed.
    /// </summary>
    public async Task SetDefaultAsync(long id)
    {
        await _db.RunInTransactionAsync(async db =>
        {
            await CheckAndThrowIfUsedByWorkflowAsync(db, id);

            await ResetDefaultFlagAsync(db, id);

            var settings = await db.GetByIdAsync<MailAccountSettings>(id);
            settings?.Update(true);

            await db.CommitAsync();
        });
    }
    
    private async Task FillSavedPasswordsAsync(MailAccountSettings newMailAccount, MailAccountSettings savedMailAccount)
    {
        newMailAccount.Password = await PreserveOrEncryptPasswordAsync(savedMailAccount.Password, newMailAccount.Password);
        await PreserveOrEncryptExtendedSettingsClientSecretAsync(savedMailAccount, newMailAccount);

        if (newMailAccount.Protocols != null)
        {
            foreach (var protocol in newMailAccount.Protocols)
            {
                // Links each incoming protocol row to the saved account.
                protocol.MailAccountSettingsId = savedMailAccount.Id;
                
                var savedProtocol = savedMailAccount[protocol.Protocol];
                // The stored password is reused only for a new row (Id 0) or the same saved row.
                // For example, an incoming row with Id 0 and an empty password, for a protocol the
                // saved account has, keeps the saved encrypted password. A row with another Id
                // falls back to an empty string.
                var existingPassword = savedProtocol != null && (protocol.Id == 0 || protocol.Id == savedProtocol.Id)
                                       ? savedProtocol.Password : string.Empty;
                protocol.Password = await PreserveOrEncryptPasswordAsync(existingPassword, protocol.Password);
            }
        }
    }

    /// <summary>
    /// Null or empty passwords are returned without encryption.
    /// </summary>
    private async Task<string> EncryptPasswordAsync(string password)
    {
        if (string.IsNullOrEmpty(password)) return password;
        return await _encryptionService.EncryptValue(password);
    }

    /// <summary>
    /// An empty incoming value means unchanged and returns the stored encrypted value. Any other
    /// value is encrypted as the new password.
    /// </summary>
    private async Task<string> PreserveOrEncryptPasswordAsync(string existingEncrypted, string incoming)
    {
        if (string.IsNullOrEmpty(incoming)) return existingEncrypted;
        return await _encryptionService.EncryptValue(incoming);
    }

    /// <summary>
    /// Only Office365 does any work, and it needs a ClientSecret entry, because First throws when
    /// there is none. Other authentication types pass through the switch unchanged.
    /// </summary>
    private async Task EncryptExtendedSettingsClientSecretAsync(MailAccountSettings settings)
    {
        switch (settings.AuthenticationType)
        {
            case MailAuthenticationTypes.Default:
                break;
            case MailAuthenticationTypes.Office365:
                var secret = settings.ExtendedSettings.Settings.First(s => s.Name == "ClientSecret");
                if (!string.IsNullOrEmpty(secret.Value))
                {
                    secret.Value = await _encryptionService.EncryptValue(secret.Value);
                }
                break;
        }
    }

    /// <summary>
    /// A non-empty secret is encrypted. An empty one keeps the stored secret only if the saved
    /// account was already Office365. Switching to Office365 with an empty secret throws
    /// NotSupportedException.
    /// </summary>
    private async Task PreserveOrEncryptExtendedSettingsClientSecretAsync(MailAccountSettings existing,
        MailAccountSettings settings)
    {
        switch (settings.AuthenticationType)
        {
            case MailAuthenticationTypes.Default:
                break;
            case MailAuthenticationTypes.Office365:
                var secret = settings.ExtendedSettings.Settings.First(s => s.Name == "ClientSecret");
                if (!string.IsNullOrEmpty(secret.Value))
                {
                    secret.Value = await _encryptionService.EncryptValue(secret.Value);
                }
                else if (existing.AuthenticationType == settings.AuthenticationType)
                {
                    // The stored value is already encrypted, so it is copied without encrypting it
                    // again.
                    secret.Value = existing.ExtendedSettings.Settings.First(s => s.Name == "ClientSecret").Value;
                }
                else
                {
                    throw new NotSupportedException();
                }
                break;
        }
    }
    
    /// <summary>
    /// Returns the names of workflow schemas that reference the account, keyed by schema id.
    /// </summary>
    public async Task<Dictionary<long, string>> ListDependentProcessesAsync(long mailAccountId)
    {
        var usages = await _db.QueryAsync<WorkflowParameterSourceReference, List<WorkflowParameterSourceReference>>(async query =>
        {
            return await query
                .Where(x => MailAccountSourceTypes.Contains(x.ParameterSourceType) && x.ParameterSourceId == mailAccountId)
                .ToListAsync();
        }, QueryInclude<WorkflowParameterSourceReference>.Define(d => d.Include(x => x.WorkflowSchema)));

        // A workflow may reference the account through several parameters. DistinctBy keeps one
        // entry per schema so that ToDictionary does not hit a duplicate key.
        return usages
            .DistinctBy(p => p.WorkflowSchemaId)
            .ToDictionary(k => k.WorkflowSchemaId, v => v.WorkflowSchema.Name);
    }

    /// <summary>
    /// Only changes the tracked entities. The flags are saved by the caller's CommitAsync, and a
    /// null excludeId clears every default.
    /// </summary>
    private static async Task ResetDefaultFlagAsync(IMasterDataBase db, long? excludeId = null)
    {
        var defaults = await db.FindAll<MailAccountSettings>(x => x.IsDefault)
            .Where(x => excludeId == null || x.Id != excludeId)
            .ToListAsync();
        foreach (var item in defaults)
            item.IsDefault = false;
    }

    /// <summary>
    /// Uses the same three source types as the other usage checks, so any mail account reference
    /// blocks the action.
    /// </summary>
    private static async Task CheckAndThrowIfUsedByWorkflowAsync(IMasterDataBase db, long id)
    {
        var isIdUsed = await db.FindAll<WorkflowParameterSourceReference>()
            .AnyAsync(x => MailAccountSourceTypes.Contains(x.ParameterSourceType) && x.ParameterSourceId == id);

        if (isIdUsed)
            throw new EntityUsedInWorkflowException(id);
    }
}
