/*
 * Reads and writes audit log rows in the master database. Listing and streaming share BuildQuery,
 * which stacks a dynamic text filter, typed custom filters, an action-time window, the filter's
 * own expression and an ordering onto the query. Each resulting row is then mapped to a list item,
 * with the user name looked up by id. The write overloads build AuditLog rows and insert and
 * commit them inside RunInTransactionAsync. Most writes first pass ShouldAudit, but
 * AddAuditRecordAnywayAsync and AddAuditRecordAsync never check it, and AddAuditRecordsAsync skips
 * it when force is true.
 */
using System.Linq.Dynamic.Core;
using Master.Common;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Models.Audit;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.Audit;
using GalmeRo.Common.Attributes;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels.Lists;
using GalmeRo.Infrastructure;
using EVVIVIO.Utilities.QLicenseCore;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using LoggableAction = GalmeRo.Common.Models.Enums.LoggableAction;

namespace GalmeRo.BusinessLogic.Services
{
    public class AuditService : IAuditService
    {
        #region Fields

        /// <summary>
        /// Every read and write goes through this factory: custom queries, streamed queries and
        /// transactional inserts.
        /// </summary>
        private readonly IMasterDatabaseFactory _masterDatabaseFactory;
        private readonly GalmeRo.Common.Services.Abstractions.IUsersService _usersService;
        /// <summary>
        /// Supplies the current user's Id, which takes precedence over passed names in some write
        /// overloads, and the domain name and domain user pair from GetDomainUserAsync.
        /// </summary>
        private readonly IMasterUser _user;
        /// <summary>
        /// Gives the ActionTime of each new row and the reference instant for the period filters in
        /// BuildQuery.
        /// </summary>
        private readonly IDateTimeProvider _dateTimeProvider;

        #endregion

        #region Constructors

        public AuditService(GalmeRo.Common.Services.Abstractions.IUsersService usersService,
            IMasterDatabaseFactory masterDatabaseFactory, IMasterUser user, IDateTimeProvider dateTimeProvider)
        {
            _usersService = usersService;
            _masterDatabaseFactory = masterDatabaseFactory;
            _user = user;
            _dateTimeProvider = dateTimeProvider;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The count runs over the filtered query without Skip/Take, so it is the total number of
        /// matches. For example, skip 20 and take 10 with 45 matching rows returns 10 items and a
        /// count of 45. The page and the count are two separate database round trips.
        /// </summary>
        public async Task<ListItemsResult<AuditListItem>> ListAsync(AuditListFilter filter, ListSortingModel[] sorters, int skip, int take)
        {
            return await _masterDatabaseFactory.RunCustomQueryAsync<AuditCustomQueryResultItem, ListItemsResult<AuditListItem>>(async queryProvider =>
            {
                // The id-to-name dictionary is fetched once per call and shared by every row
                // mapped below.
                var userNamesByIdsDictionary = await _usersService.GetUserNamesByIdsDictionary();

                var query = BuildQuery(queryProvider.Query(), filter, sorters);

                // BuildQuery always applies an ordering, so Skip/Take pages over a defined order.
                var records = await query.Skip(skip).Take(take).ToListAsync();

                var count = await query.CountAsync();

                return new ListItemsResult<AuditListItem>(records.Select(r =>
                {
                    return MapToListItem(r, userNamesByIdsDictionary);
                }).ToList(), count);
            });
        }

        /// <summary>
        /// Yields every matching row with no paging. The user-name dictionary is loaded once before
        /// streaming starts, outside the factory's query run.
        /// </summary>
        public async IAsyncEnumerable<AuditListItem> StreamAsync(AuditListFilter filter, ListSortingModel[] sorters)
        {
            var userNamesByIdsDictionary = await _usersService.GetUserNamesByIdsDictionary();

            await foreach (var record in _masterDatabaseFactory.StreamCustomQueryAsync<AuditCustomQueryResultItem, AuditCustomQueryResultItem>(queryProvider =>
                           {
                              var query = BuildQuery(queryProvider.Query(), filter, sorters);

                              return query.AsAsyncEnumerable();
                           }))
            {
                yield return MapToListItem(record, userNamesByIdsDictionary);
            }
        }

        /// <summary>
        /// Each Where is chained onto the previous one, so all filters that are present must hold
        /// together. The clock is read once, so every period comparison uses the same instant.
        /// </summary>
        private IQueryable<AuditCustomQueryResultItem> BuildQuery(IQueryable<AuditCustomQueryResultItem> query,
            AuditListFilter filter,
            ListSortingModel[] sorters)
        {
            var currentDateTime = _dateTimeProvider.Now;

            // The text filter is built with the runtime time zone offset and applied as a dynamic
            // string predicate. A null or empty string adds no condition.
            var customFilter = AuditListExpressionTextBuilder.GetCustomFilterString(filter, RuntimeContext.TimeZoneOffset);
            if (!string.IsNullOrEmpty(customFilter))
            {
                query = query.Where(customFilter);
            }

            // Find takes only the first custom filter of each kind, so any later duplicates are
            // ignored. The stored value is converted to an int and compared with Id.
            var filterById = filter.CustomFilters.Find(x => x.FilterElement == FilterElements.AuditId);
            if (filterById != null)
            {
                query = query.Where(a => a.Id == Convert.ToInt32(filterById.Value));
            }

            var filterByLoggableAction = filter.CustomFilters.Find(x => x.FilterElement == FilterElements.LoggableAction);
            if (filterByLoggableAction != null)
            {
                // The name is parsed case-insensitively, so "delete" matches Delete. Enum.Parse
                // throws for a name that is not a LoggableAction member.
                query = query.Where(a => a.Action == Enum.Parse<LoggableAction>(filterByLoggableAction.Value, true));
            }

            var filterBySections = filter.CustomFilters.Find(x => x.FilterElement == FilterElements.Sections);
            if (filterBySections != null)
            {
                // Exact string match against the stored section name.
                query = query.Where(x => x.Section == filterBySections.Value);
            }

            var filterByUser = filter.CustomFilters.Find(x => x.FilterElement == FilterElements.User);
            if (filterByUser != null)
            {
                // Compares against the User column as it was stored on insert, which is either a
                // user id or a passed name.
                query = query.Where(x => x.User == filterByUser.Value);
            }

            // This filter is matched by FieldId, not by FilterElement like the filters above.
            var actionTimeCustomFilter = filter.CustomFilters.Find(x => x.FieldId == nameof(AuditCustomQueryResultItem.ActionTime));

            if (actionTimeCustomFilter != null)
            {
                // Value is compared with Period names. If now is noon on some day, "Week" keeps
                // rows from noon seven days earlier onward, and "Hour" keeps rows from 11:00
                // onward.
                if (actionTimeCustomFilter.Value == Period.Hour.ToString())
                {
                    query = query.Where(auditItem => (auditItem.ActionTime >= currentDateTime.AddHours(-1)));
                }
                else if (actionTimeCustomFilter.Value == Period.Day.ToString())
                {
                    query = query.Where(auditItem =>
                        (auditItem.ActionTime >= currentDateTime.AddDays(-1)));
                }
                else if (actionTimeCustomFilter.Value == Period.Week.ToString())
                {
                    query = query.Where(auditItem =>
                        (auditItem.ActionTime >= currentDateTime.AddDays(-7)));
                }
                else if (actionTimeCustomFilter.Value == Period.Last30days.ToString())
                {
                    query = query.Where(auditItem =>
                        (auditItem.ActionTime >= currentDateTime.AddDays(-30)));
                }
                else
                {
                    // Any other value keeps every row, because no DateTime exceeds
                    // DateTime.MaxValue.
                    query = query.Where((auditItem =>
                        auditItem.ActionTime <= DateTime.MaxValue));
                }
            }

            // The filter's own expression is applied on top of all the conditions above.
            query = query.Where(filter.ToExpression());

            // With no sorters, the newest Id comes first. Otherwise each sorter's field name is
            // translated by MapSortingField before ordering.
            return sorters is null || sorters.Length == 0
                ? query.OrderByDescending(x => x.Id)
                : query.OrderBy(sorters.ToOrdering(MapSortingField));
        }

        /// <summary>
        /// The record's User value is passed both as the lookup id and as the fallback name.
        /// </summary>
        private AuditListItem MapToListItem(AuditCustomQueryResultItem record, Dictionary<string, string> userNamesByIdsDictionary)
        {
            return new AuditListItem(record, GetUserItem(record.User, userNamesByIdsDictionary, record.User));
        }

        /// <summary>
        /// Translates camel-case client field names into AuditLog property names, and "sections"
        /// maps to Section. For example, "actionTime" becomes "ActionTime". Empty or unknown names
        /// are returned unchanged, so "foo" stays "foo". The dictionary is rebuilt on every call.
        /// </summary>
        private string MapSortingField(string field)
        {
            Dictionary<string, string> fieldForSortingsMapping = new()
            {
                { nameof(AuditLog.Id).FirstCharOfWordToLower(), nameof(AuditLog.Id) },
                { nameof(AuditLog.User).FirstCharOfWordToLower(), nameof(AuditLog.User) },
                { nameof(AuditLog.DomainUserName).FirstCharOfWordToLower(), nameof(AuditLog.DomainUserName) },
                { nameof(AuditLog.NameOfDomain).FirstCharOfWordToLower(), nameof(AuditLog.NameOfDomain) },
                { nameof(AuditLog.ActionTime).FirstCharOfWordToLower(), nameof(AuditLog.ActionTime) },
                { nameof(AuditLog.Action).FirstCharOfWordToLower(), nameof(AuditLog.Action) },
                { "sections", nameof(AuditLog.Section) },
                { nameof(AuditLog.ChangedObject).FirstCharOfWordToLower(), nameof(AuditLog.ChangedObject) },
                { nameof(AuditLog.ChangedObjectName).FirstCharOfWordToLower(), nameof(AuditLog.ChangedObjectName) },
                { nameof(AuditLog.UserIpAddress).FirstCharOfWordToLower(), nameof(AuditLog.UserIpAddress) },
                { nameof(AuditLog.Comment).FirstCharOfWordToLower(), nameof(AuditLog.Comment) },
            };

            if (string.IsNullOrEmpty(field) || !fieldForSortingsMapping.TryGetValue(field, out string value))
            {
                return field; ;
            }

            return value;
        }

        /// <summary>
        /// Scans the dictionary linearly by key. When nothing matches, the result is a default pair
        /// with a null key and value, so Id becomes "" and Name falls back to user, or "" if user
        /// is null. For example, User "42" with no entry gives Id "" and Name "42".
        /// </summary>
        private static UserListItem GetUserItem(string id, Dictionary<string, string> userNamesByIdsDictionary, string user)
        {
            var userRecord = userNamesByIdsDictionary.FirstOrDefault(x => x.Key == id);

            var equalName = user == null ? "" : user;

            return new UserListItem
            {
                Id = userRecord.Key != null ? userRecord.Key : "",
                Name = (!string.IsNullOrEmpty(userRecord.Value) ? userRecord.Value : equalName)
            };
        }

        /// <summary>
        /// A null argument is skipped without error. Only some fields are forwarded: IpAddress is
        /// not passed, so the default "" is stored, and the passed ActionTime and domain fields are
        /// replaced. ShouldAudit is checked here and again in the called overload.
        /// </summary>
        public async Task AddAuditRecord(AuditLog audit)
        {
            // Check for null argument
            if (audit is not null && ShouldAudit(audit.Action, audit.Section))
            {
                await AddAuditRecord(audit.User, audit.Action, audit.Section, audit.ChangedObject, audit.Comment, audit.ChangedObjectName);
            }
        }

        /// <summary>
        /// User is the current user's Id when present, otherwise userName. The domain user is
        /// resolved inside the transaction delegate.
        /// </summary>
        public async Task AddAuditRecord(string userName, GalmeRo.Common.Models.Enums.LoggableAction action, string actionSection, string changedObject, string comment, string changedObjectName, string? UserIpAddress = "")
        {
            if (!ShouldAudit(action, actionSection))
                return;

            var auditQueryAction = async (IMasterDataBase db) =>
            {
               var audit = new AuditLog()
               {
                  User = _user.Id ?? userName,
                  ActionTime = _dateTimeProvider.Now,
                  Action = action,
                  Section = actionSection,
                  ChangedObject = changedObject,
                  Comment = comment,
                  ChangedObjectName = changedObjectName,
                  UserIpAddress = UserIpAddress
               };

               var userTuple = await _user.GetDomainUserAsync();
               var domainUserName = userTuple.Item2;
               var nameOfDomain = userTuple.Item1;

               // Domain fields are set only when a domain user name exists; otherwise they stay
               // unset.
               if (!String.IsNullOrEmpty(domainUserName))
               {
                  audit.NameOfDomain = nameOfDomain;
                  audit.DomainUserName = domainUserName;
               }

               // The insert is committed within the transaction that the factory runs.
               db.Insert(audit);

               await db.CommitAsync();
            };

            await _masterDatabaseFactory.RunInTransactionAsync(auditQueryAction);
        }

        /// <summary>
        /// The enum section is turned into its name, so it matches the string list in ShouldAudit.
        /// </summary>
        public Task AddAuditRecord(string userName, LoggableAction action, Sections actionSection, string changedObject = "", string comment = "",
            string changedObjectName = "", string userIpAddress = "")
        {
            return AddAuditRecord(userName, action, actionSection.ToString(), changedObject, comment, changedObjectName, userIpAddress);
        }

        /// <summary>
        /// The domain user is resolved before the transaction starts. The `with` expression
        /// produces a copy carrying the domain fields, so the caller's record is left unchanged.
        /// </summary>
        public async Task AddAuditRecord(AuditRecord auditRecord)
        {
            if (!ShouldAudit(auditRecord.Action, auditRecord.ActionSection))
                return;

            var userTuple = await _user.GetDomainUserAsync();

            var domainUserName = userTuple.Item2;
            var nameOfDomain = userTuple.Item1;
            var auditQueryAction = async (IMasterDataBase db) =>
            {
                // Map prefers auditRecord.UserName over the current user's Id, which is the
                // reverse of the precedence used in the string overload.
                db.Insert(Map(auditRecord with { DomainUserName = domainUserName, NameOfDomain = nameOfDomain }));

                await db.CommitAsync();
            };

            await _masterDatabaseFactory.RunInTransactionAsync(auditQueryAction);
        }

        /// <summary>
        /// Same as the AuditRecord overload, but with no ShouldAudit check, so the record is always
        /// written.
        /// </summary>
        public async Task AddAuditRecordAnywayAsync(AuditRecord auditRecord)
        {
            var userTuple = await _user.GetDomainUserAsync();

            var domainUserName = userTuple.Item2;
            var nameOfDomain = userTuple.Item1;

            var auditQueryAction = async (IMasterDataBase db) =>
            {
                db.Insert(Map(auditRecord with { DomainUserName = domainUserName, NameOfDomain = nameOfDomain }));

                await db.CommitAsync();

            };

            await _masterDatabaseFactory.RunInTransactionAsync(auditQueryAction);
        }

        /// <summary>
        /// Always writes, with no ShouldAudit check. User is the current user's Id, otherwise the
        /// authenticated record's user id. ChangedObject and ChangedObjectName describe that user,
        /// and each becomes an empty string when missing.
        /// </summary>
        public async Task AddAuditRecordAsync(AuthAuditRecord auditRecord)
        {
            var userTuple = await _user.GetDomainUserAsync();

            var domainUserName = userTuple.Item2;
            var nameOfDomain = userTuple.Item1;

            var auditQueryAction = async (IMasterDataBase db) =>
            {
                var auditLog = new AuditLog()
                {
                    User = _user.Id ?? auditRecord.User?.Id,
                    ActionTime = _dateTimeProvider.Now,
                    Action = auditRecord.Action,
                    Section = auditRecord.ActionSection.ToString(),
                    Comment = auditRecord.Comment,
                    ChangedObjectName = string.IsNullOrEmpty(auditRecord.UserName) ? string.Empty : auditRecord.UserName,
                    ChangedObject = auditRecord.User == null ? string.Empty : auditRecord.User.Id,
                    UserIpAddress = auditRecord.Ip,
                    DomainUserName = domainUserName,
                    NameOfDomain = nameOfDomain,
                };

                db.Insert(auditLog);

                await db.CommitAsync();

            };

            await _masterDatabaseFactory.RunInTransactionAsync(auditQueryAction);

        }

        /// <summary>
        /// An empty list returns before any transaction is opened. Every kept record is inserted
        /// and then committed once, so the batch succeeds or fails together. Domain fields are not
        /// resolved here; Map copies whatever each record already carries.
        /// </summary>
        public async Task AddAuditRecordsAsync(List<AuditRecord> auditRecords, bool force = false)
        {
            if (auditRecords.Count == 0)
                return;

            var auditQueryAction = async (IMasterDataBase db) =>
            {
                foreach (var auditRecord in auditRecords)
                {
                    // When force is true, every record is written regardless of ShouldAudit.
                    if (!force && !ShouldAudit(auditRecord.Action, auditRecord.ActionSection))
                        continue;

                    db.Insert(Map(auditRecord));
                }

                await db.CommitAsync();

            };

            await _masterDatabaseFactory.RunInTransactionAsync(auditQueryAction);
        }

        /// <summary>
        /// Returns false only when all three conditions hold: the section is in the list, the
        /// action is Create, Update or Delete, and detailed audit is enabled. For example, Update
        /// in "Court" with detailed audit on gives false, while the same action in an unlisted
        /// section gives true. The list is rebuilt on every call.
        /// </summary>
        private bool ShouldAudit(GalmeRo.Common.Models.Enums.LoggableAction action, string section)
        {
            if (!new List<string>
                {
                    Sections.MasterInformation.ToString(),
                    Sections.Court.ToString(),
                    Sections.Configuration.ToString(),
                    Sections.Ftp.ToString(),
                    Sections.Register.ToString(),
                    Sections.UserGroup.ToString(),
                    Sections.ExternalServices.ToString(),
                    Sections.ConfigSections.ToString(),
                    Sections.Roles.ToString(),
                    Sections.Rights.ToString(),
                    Sections.Settings.ToString(),
                    Sections.Workflows.ToString(),
                    Sections.WorkflowVersions.ToString(),
                    Sections.WorkflowState.ToString(),
                    Sections.WorkflowLog.ToString(),
                    Sections.WorkflowStatistics.ToString(),
                    Sections.Update.ToString(),
                    Sections.Backup.ToString(),
                    Sections.WorkflowTransitions.ToString(),
                    Sections.WorkflowProperty.ToString(),
                    Sections.WorkflowInstances.ToString(),
                    Sections.WorkflowExportImport.ToString(),
                    Sections.WorkflowParameters.ToString(),
                    Sections.WorkflowTypes.ToString(),
                    Sections.WorkflowStatisticsTypes.ToString(),
                    Sections.EmailSend.ToString(),
                    Sections.Mailings.ToString(),
                    Sections.EmailAccount.ToString(),
                    Sections.CasesFlow.ToString(),
                    Sections.CasesFlowForeignCase.ToString(),
                    Sections.CaseFlowCase.ToString(),
                    Sections.CaseFlowCaseRestore.ToString(),
                    Sections.CaseFlowCaseWorkflowState.ToString()
                }.Contains(section)
                && (action == LoggableAction.Create || action == LoggableAction.Update || action == LoggableAction.Delete)
                && MasterFeatureManager.IsDetailedAuditEnabled())
                return false;
            return true;

        }

        /// <summary>
        /// ActionTime is always the current time from the provider; the record itself carries no
        /// time.
        /// </summary>
        private AuditLog Map(AuditRecord auditRecord)
        {
            var auditLog = new AuditLog()
            {
                User = auditRecord.UserName ?? _user.Id,
                ActionTime = _dateTimeProvider.Now,
                Action = auditRecord.Action,
                Section = auditRecord.ActionSection,
                ChangedObject = auditRecord.ChangedObject,
                Comment = auditRecord.Comment,
                ChangedObjectName = auditRecord.ChangedObjectName,
                UserIpAddress = auditRecord.UserIpAddress,
                DomainUserName = auditRecord.DomainUserName,
                NameOfDomain = auditRecord.NameOfDomain,
                EntityName = auditRecord.EntityName,
                PropertyName = auditRecord.PropertyName,
                OldValue = auditRecord.OldValue,
                NewValue = auditRecord.NewValue,
            };

            return auditLog;
        }

        #endregion
    }
}
