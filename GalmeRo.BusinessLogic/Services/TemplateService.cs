/*
 * Builds localized email subjects and bodies by rendering Scriban templates read from .eml files
 * under Resources/MailTemplates. The robot error email loads the latest error log and the work
 * item with its definition, project version and project, puts them into a ScriptObject, and picks
 * the language from the admin account's PreferredLanguage claim. The lock-user email takes the
 * user name and language from the caller. Both push the model as globals into one TemplateContext,
 * then render the subject and body separately. Template loading maps the template type to a folder
 * and file name, rejects unlisted languages, and splits the file at the first blank line.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.UserAuth;
using GalmeRo.Common.Enums;
using Scriban;
using Scriban.Runtime;
using System.Security.Claims;

namespace GalmeRo.BusinessLogic.Services
{
    public class TemplateService : ITemplateService
    {
        private readonly IMasterDatabaseFactory _databaseFactory;
        private readonly IUserReadService _userReadService;
        private readonly IClaimService _claimService;
        /// <summary>
        /// Loads WorkDefinition and ProjectVersion with its Project eagerly, so the names used in
        /// the model below are filled.
        /// </summary>
        private readonly QueryInclude<WorkItem> _includeWorkItemProperties =
            QueryInclude<WorkItem>.Define(workItem => 
                workItem.Include(wi => wi.WorkDefinition)
                    .Include(wi => wi.ProjectVersion)
                        .ThenInclude(pv => pv.Project));

        public TemplateService(IMasterDatabaseFactory databaseFactory, IUserReadService userReadService, IClaimService claimService)
        {
            _databaseFactory = databaseFactory;
            _userReadService = userReadService;
            _claimService = claimService;
        }

        public async Task<(string subject, string body)> ConstructRobotErrorEmailAsync(long workItemId, Agent? agent, CancellationToken cancellationToken = default)
        {
            // Сбор данных из БД
            var log = await _databaseFactory.QuerySingleAsync<WorkItemLog, WorkItemLog>(logs
                => logs.Where(w => w.WorkItemId == workItemId && w.Level == Common.Models.LogLevel.Error)
                    .OrderByDescending(o => o.Time).FirstOrDefaultAsync(cancellationToken));
            // Either query can return null, so every model value below is read with
            // null-conditional access and stays null when data is missing.
            var p = await _databaseFactory.QuerySingleAsync<WorkItem>(p => p.FirstOrDefaultAsync(f => f.Id == workItemId, cancellationToken),
                _includeWorkItemProperties);

            // Моделлинг для шаблона
            var model = new ScriptObject()
            {
                ["AgentID"] = agent?.Id,
                ["AgentName"] = agent?.Name,
                ["TaskID"] = p?.WorkDefinitionId,
                ["TaskName"] = p?.WorkDefinition?.Name,
                ["TaskHistoryId"] = p?.Id,
                ["ProjectID"] = p?.ProjectVersion?.ProjectId,
                ["ProjectName"] = p?.ProjectVersion?.Project?.Name,
                ["ProjectVersionID"] = p?.ProjectVersionId,
                ["StatusId"] = (int?)p?.WorkStatus,
                ["StatusText"] = p?.WorkStatus,
                ["Message"] = log?.Message,
                ["StartTime"] = p?.ExecutionStartTime?.ToString("dd.MM.yyyy HH:mm:ss"),
                ["EndTime"] = p?.ExecutionEndTime?.ToString("dd.MM.yyyy HH:mm:ss"),
            };

            var templateContext = new TemplateContext();
            // Pushing the model as a global makes each key a top-level template variable, shared
            // by the subject and body renders.
            templateContext.PushGlobal(model);

            // The language comes from the admin account, not from any recipient of the email.
            var userLanguage = await GetUserLanguageAsync();
            
            var (s, body) = await GetEmailTemplateAsync(EmailTemplates.RobotError, userLanguage);
            var emailSubject = await Template.Parse(s).RenderAsync(templateContext);
            var emailBody = await Template.Parse(body).RenderAsync(templateContext);

            return (emailSubject, emailBody);
        }

        public async Task<(string subject, string body)> ConstructLockUserEmailAsync(string userName, string language)
        {
            var model = new ScriptObject()
            {
                ["UserName"] = userName
            };

            var templateContext = new TemplateContext();
            templateContext.PushGlobal(model);

            var (s, body) = await GetEmailTemplateAsync(EmailTemplates.BlockUser, language);

            string emailSubject = await Template.Parse(s).RenderAsync(templateContext);
            string emailBody = await Template.Parse(body).RenderAsync(templateContext);

            return (emailSubject, emailBody);
        }

        /// <summary>
        /// Allowed language codes; lookup uses the default case-sensitive comparer, so "RU" is
        /// rejected.
        /// </summary>
        private static readonly Dictionary<string, string> SupportedLanguages = new()
        {
            { "ru", "ru" },
            { "en", "en" },
            { "pt", "pt" },
            { "es", "es" }
        };

        /// <summary>
        /// Throws on an unknown template type or on a language not in the list.
        /// </summary>
        private async Task<(string emailSubject, string emailBody)> GetEmailTemplateAsync(EmailTemplates type, string language)
        {
            var fileName = type switch
            {
                EmailTemplates.RobotError => "RobotError",
                EmailTemplates.BlockUser => "BlockUser",
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
            };

            if (!SupportedLanguages.TryGetValue(language, out var normalized))
            {
                throw new ArgumentException($"Unsupported language: {language}", nameof(language));
            }
            // Relative path resolved against the process working directory, for example RobotError
            // with "en" reads Resources/MailTemplates/RobotError/RobotErrorTemplate-en.eml.
            var content = await File.ReadAllTextAsync(Path.Combine("Resources", "MailTemplates", fileName, $"{fileName}Template-{normalized}.eml"));

            // Splits at most once, at the first blank line in either CRLF or LF form; without a
            // blank line the body comes back empty.
            var split = content.Split(["\r\n\r\n", "\n\n"], 2, StringSplitOptions.None);

            var header = split.ElementAtOrDefault(0) ?? string.Empty;
            // The whole header block, with the text "Subject:" removed, becomes the subject
            // template.
            var emailSubject = header.Replace("Subject:", "");
            var emailBody = split.ElementAtOrDefault(1) ?? string.Empty;

            return (emailSubject, emailBody);
        }

        /// <summary>
        /// Falls back to "ru" when no user named admin exists.
        /// </summary>
        private async Task<string> GetUserLanguageAsync()
        {
            // It's fine for now - job scheduler runs under user 'admin'
            MasterAppUser? adminUser = await _userReadService.FindByNameAsync("admin");
            if(adminUser is null)
            {
                return "ru";
            }

            var claims = await _claimService.GetClaimsAsync(adminUser.Id);
            var langClaim = claims.FirstOrDefault(c => c.Type == "PreferredLanguage");
            if(langClaim is null)
            {
                // Stores "ru" as the admin's PreferredLanguage claim, so later calls find it
                // instead of adding it again.
                await _claimService.AddClaimAsync(adminUser.Id, new Claim("PreferredLanguage", "ru"));
                langClaim = new Claim("PreferredLanguage", "ru");
            }
            return langClaim?.Value ?? "ru";
        }
    }
}
