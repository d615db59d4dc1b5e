/*
 * Connects to SMTP and IMAP servers through MailKit to send HTML mail, read one unread message
 * from a folder, list folder names, test a login, and find confirmation replies by activity key.
 * Each IMAP entry point gets its own connected, authenticated client from
 * GetAuthenticatedImapClientAsync and disconnects it in a finally block, so no connection outlives
 * a call. Reading goes through two helpers: a period-based search that applies the shared
 * MailMonitoringMessageHandler filter, and a client-side filter path used when the server rejects
 * a subject search. The only state held between calls is the injected clock and logger.
 */
using MailKit;
using MailKit.Net.Imap;
using MailKit.Net.Smtp;
using MailKit.Search;
using MailKit.Security;
using Master.Common;

using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Models.MailProviders;
using GalmeRo.Common.SerializationTypes;
using GalmeRo.Workflows.Core.Activities;

using Microsoft.Extensions.Logging;
using MimeKit;
using System.Text.Json.Nodes;
using GalmeRo.BusinessLogic.Validation;

namespace GalmeRo.BusinessLogic.Services
{
    /// <summary>
    /// Represents a mail provider service that uses MailKit.
    /// </summary>
    /// <seealso cref="IMailKitProviderService" />
    public class MailKitProviderService : IMailKitProviderService
    {
        /// <summary>
        /// Supplies "now" for the period cutoff in GetEmailMessagesByPeriodAsync, so tests can fix
        /// the time.
        /// </summary>
        private readonly IDateTimeProvider _dateTimeProvider;
        /// <summary>
        /// Logs the fallbacks taken on certificate, authentication and JSON failures; those
        /// failures do not stop the call.
        /// </summary>
        private readonly ILogger<MailKitProviderService> _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="MailKitProviderService"/> class.
        /// </summary>
        /// <param name="dateTimeProvider">Date provider</param>
        public MailKitProviderService(IDateTimeProvider dateTimeProvider, ILogger<MailKitProviderService> logger)
        {
            _dateTimeProvider = dateTimeProvider;
            _logger = logger;
        }

        /// <summary>
        /// Sends e-mail.
        /// </summary>
        /// <param name="mailSettings">SMTP settings</param>
        /// <param name="subject">E-mail subject</param>
        /// <param name="body">E-mail body</param>
        /// <param name="emailTo">E-mail recipient</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task object.</returns>
        public async Task SendMailAsync(
            MailSettings mailSettings,
            string subject,
            string body,
            string emailTo,
            CancellationToken cancellationToken = default)
        {
            // MimeMessage is disposable because its parts may hold streams, so it is disposed at
            // the end of the method.
            using var mail = new MimeMessage();

            // Both mailboxes get an empty display name, so only the bare address appears in From
            // and To; the sender is the SMTP Username, not the Login or Email used for IMAP.
            mail.From.Add(new MailboxAddress(string.Empty, mailSettings.Username));
            mail.To.Add(new MailboxAddress(string.Empty, emailTo));

            mail.Subject = subject;
            // The body is always sent as text/html, so a plain-text body is also rendered as HTML
            // by the recipient's client.
            mail.Body = new TextPart("html")
            {
                Text = body
            };

            using var client = new SmtpClient();

            // EnableSsl is passed as MailKit's boolean useSsl, so true means SSL from connect, not
            // STARTTLS negotiation.
            await client.ConnectAsync(mailSettings.Host, mailSettings.Port, mailSettings.EnableSsl, cancellationToken);
            // Anonymous relays skip AUTH; every other server gets the same Username and Password.
            if (!mailSettings.AnonymousAuthentication)
            {
                await client.AuthenticateAsync(mailSettings.Username, mailSettings.Password, cancellationToken);
            }

            await client.SendAsync(mail);
            // Quitting sends the SMTP QUIT command before the socket closes.
            await client.DisconnectAsync(true, cancellationToken);
        }

        /// <summary>
        /// Gets mail message data.
        /// </summary>
        /// <param name="mailSettings">IMAP settings</param>
        /// <param name="mailFolderName">IMAP mail folder name</param>
        /// <param name="markAsRead">Value that specifies whether to mark the message as read after reading</param>
        /// <param name="period">Message retrieving period for the time it was sent, in minutes or less</param>
        /// <param name="filterParameters">A dictionary with parameters to filter messages.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A dictionary with mail message data.</returns>
        public async Task<EmailMessageData?> GetMailAsync(
            MailSettings mailSettings,
            string mailFolderName,
            bool markAsRead,
            int period,
            List<EmailMonitoringFilterParameter> filterParameters,
            CancellationToken cancellationToken = default)
        {
            // Declared outside the try so the finally block can close whichever folder was opened.
            IMailFolder? mailFolder = null;
            EmailMessageData messageData = null;
            // The helper returns a client that is already connected and authenticated, or throws.
            using (var client = await GetAuthenticatedImapClientAsync(mailSettings, cancellationToken))
            {
                try
                {
                    // A blank or whitespace folder name falls back to the Inbox, which every IMAP
                    // server exposes.
                    if (!string.IsNullOrWhiteSpace(mailFolderName))
                    {
                        mailFolder = await client.GetFolderAsync(mailFolderName, cancellationToken);
                    }
                    else
                    {
                        mailFolder = client.Inbox;
                    }

                    // Read-write access is needed because the Seen flag may be set below.
                    await mailFolder.OpenAsync(FolderAccess.ReadWrite, cancellationToken);

                    // Returns every unread message in the period that passes the filters, each one
                    // already downloaded in full.
                    var messages = await GetEmailMessagesByPeriodAsync(mailFolder, period, filterParameters, cancellationToken);
                    if (messages.Any())
                    {
                        // Only the first entry enumerated is used; the rest stay unread and can be
                        // picked up on a later call.
                        var data = messages.First();

                        // Plain text is preferred over HTML for the body; each address list is
                        // joined with "; ", so two senders give "a@x; b@y" and an empty Cc gives
                        // an empty string.
                        messageData = new EmailMessageData
                        {
                            Subject = data.Value.Subject,
                            MessageBody = data.Value.TextBody ?? data.Value.HtmlBody,
                            Senders = string.Join("; ", data.Value.From.Mailboxes.Select(s => s.Address)),
                            Receivers = string.Join("; ", data.Value.To.Mailboxes.Select(s => s.Address)),
                            CopiedTo = string.Join("; ", data.Value.Cc.Mailboxes.Select(s => s.Address)),
                        };

                        // Flagging as Seen keeps the NotSeen search from returning this message
                        // again.
                        if (markAsRead)
                        {
                            await mailFolder.AddFlagsAsync(data.Key, MessageFlags.Seen, false, cancellationToken);
                        }
                    }
                }
                finally
                {
                    // GetFolderAsync may throw before a folder is assigned, and OpenAsync may
                    // fail, so both null and closed states are checked.
                    if (mailFolder is not null)
                    {
                        if (mailFolder.IsOpen)
                        {
                            // Closing with expunge set to true permanently removes messages
                            // already flagged as Deleted in this folder.
                            await mailFolder.CloseAsync(true, cancellationToken);
                        }
                    }
                    
                    // Runs even when reading throws, so the server session is always ended before
                    // the using block disposes the client.
                    await client.DisconnectAsync(true, cancellationToken);
                }

                // Null when no unread message matched.
                return messageData;
            }
        }

        /// <summary>
        /// Gets IMAP subirectories list.
        /// </summary>
        /// <param name="mailSettings">IMAP settings.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>IMAP subirectories list.</returns>
        public async Task<IEnumerable<string>> GetFolderHierarchyAsync(
            MailSettings mailSettings,
            CancellationToken cancellationToken = default)
        {
            // Filled in place by the recursive helper in depth-first order: each parent comes
            // before its subfolders.
            var directories = new List<string>();
            using (var client = await GetAuthenticatedImapClientAsync(mailSettings, cancellationToken))
            {
                try
                {
                    // An empty path returns the root of the personal namespace, so the walk covers
                    // every folder under it.
                    var personalFolder = await client.GetFolderAsync(string.Empty, cancellationToken);

                    await GetImapSubfoldersRecursiveAsync(directories, personalFolder, cancellationToken);

                    return directories;
                }
                finally
                {
                    await client.DisconnectAsync(true, cancellationToken);
                }
            }
        }

        /// <summary>
        /// Checks IMAP connection.
        /// </summary>
        /// <param name="mailSettings">IMAP settings.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>IMAP check result</returns>
        public async Task<bool> CheckImapConnectionAsync(
            MailSettings mailSettings, 
            CancellationToken cancellationToken = default)
        {
            // Never returns false: a failed connect or login throws from the helper, so callers
            // must treat an exception as a failed check.
            using (ImapClient client = await GetAuthenticatedImapClientAsync(mailSettings, cancellationToken))
            {
                await client.DisconnectAsync(quit: true, cancellationToken);
                return true;
            }
        }

        /// <summary>
        /// For each requested activity, finds an unread Inbox message whose subject carries that
        /// activity's key and parses the subject as JSON to read a "path" value. A result is
        /// returned only for activities whose reply has a non-empty path.
        /// </summary>
        public async Task<IEnumerable<ConfirmationPathModel>> GetConfirmationPathAsync(
            MailSettings mailSettings, 
            List<ConfirmationPathRequest> activityKeyList, 
            CancellationToken cancellationToken = default)
        {
            // One entry is added per activity whose reply was found and parsed; activities with no
            // reply are simply left out.
            var confermationPaths = new List<ConfirmationPathModel>();
            using (ImapClient client = await GetAuthenticatedImapClientAsync(mailSettings, cancellationToken))
            {
                try
                {
                    var mailFolder = client.Inbox;

                    await mailFolder.OpenAsync(FolderAccess.ReadWrite, cancellationToken);

                    foreach (var activityId in activityKeyList)
                    {
                        ConfirmationPathModel result = null;
                        // The key is built from the workflow instance and the activity, so the
                        // same activity in two workflow runs gets two different keys.
                        var activityKey = new ActivityUniqueKey(activityId.WorkflowInstanceId, activityId.ActivityId).ToString();
                        // Used only by the fallback; it matches the key as the value of a "w" JSON
                        // property followed by a comma, which is stricter than a plain substring
                        // match.
                        var workflowIdPattern = $"\"w\":{activityKey},";
                        // The server-side search requires both the literal word activityKey and
                        // the key itself in the subject, and only among unread messages.
                        var searchQuery = SearchQuery.NotSeen.And(SearchQuery.SubjectContains("activityKey")
                            .And(SearchQuery.SubjectContains(activityKey)));

                        UniqueId uniqueId = default;
                        MimeMessage currentConfirmationEmail = null;

                        try
                        {
                            // Candidate messages are downloaded one at a time until the first
                            // match is found.
                            var uids = await mailFolder.SearchAsync(searchQuery, cancellationToken);
                            foreach (var uid in uids)
                            {
                                var message = await mailFolder.GetMessageAsync(uid, cancellationToken);
                                // Rechecks the subject locally with a case-insensitive match, so a
                                // server result that does not really contain the key is skipped.
                                if (message.Subject.Contains(activityKey, StringComparison.OrdinalIgnoreCase))
                                {
                                    uniqueId = uid;
                                    currentConfirmationEmail = message;
                                    break;
                                }
                            }
                        }
                        catch (ImapCommandException ex)
                        {
                            // A NO response means the server refused the search command; only in
                            // that case does the code fall back to fetching headers and filtering
                            // them locally.
                            if (ex.Response == ImapCommandResponse.No)
                            {
                                // The same filter list format is used as in mail monitoring, so
                                // the shared client-side filter can handle it.
                                var subjectFilter = new List<EmailMonitoringFilterParameter>()
                                {
                                    new EmailMonitoringFilterParameter()
                                    {
                                        FilterName = "SubjectContains",
                                        FilterValue = workflowIdPattern
                                    }
                                };

                                // Returns the first unread Inbox message whose Subject header
                                // contains the pattern, or null.
                                var messageData = await GetEmailMessageWithClientSideFiltersAsync(mailFolder, subjectFilter, cancellationToken);

                                if (messageData is not null)
                                {
                                    uniqueId = messageData.Value.Key;
                                    currentConfirmationEmail = messageData.Value.Value;
                                }
                            }
                            else
                            {
                                // Other command failures, such as BAD, propagate and stop the
                                // whole batch.
                                throw;
                            }
                        }

                        if (currentConfirmationEmail is not null)
                        {
                            JsonNode? jsonText = null;
                            try
                            {
                                // The whole subject must be a JSON document; any text around the
                                // JSON makes parsing fail.
                                jsonText = JsonNode.Parse(currentConfirmationEmail.Subject);
                            }
                            catch (System.Text.Json.JsonException ex)
                            {
                                _logger.LogWarning(ex, "Confirmation e-mail subject is not valid JSON for activity {ActivityKey}", activityKey);
                            }
                            // First throws if the From header holds no mailbox.
                            var senderEmail = currentConfirmationEmail.From.Mailboxes.First().Address;
                            // A missing "path" property, or invalid JSON, leaves the path null, so
                            // no result is produced for this activity.
                            var path = jsonText?["path"]?.GetValue<string>();

                            // Both an empty path and a missing path give null, so the reply is
                            // consumed but not reported.
                            ConfirmationPathModel? confirmationPath = string.IsNullOrEmpty(path) ? null : new ConfirmationPathModel
                            {
                                Email = senderEmail,
                                Path = path,
                                ActivityId = activityId.ActivityId,
                                WorkflowInstanceId = activityId.WorkflowInstanceId,
                                WorkflowSchemaId = activityId.WorkflowSchemaId
                            };

                            result = confirmationPath;

                            // The message is marked Seen even when no path was found, so an
                            // invalid reply is not processed again on the next call.
                            await mailFolder.AddFlagsAsync(uniqueId, MessageFlags.Seen, false, cancellationToken);
                        }

                        if (result is not null)
                        {
                            confermationPaths.Add(result);
                        }
                    }

                    return confermationPaths;
                }
                finally
                {
                    await client.DisconnectAsync(true, cancellationToken);
                }
            }
        }

        /// <summary>
        /// Fallback used when the server rejects a search: it fetches headers of all unread
        /// messages and applies each filter in memory. The filters are combined with AND, in the
        /// order given, and MessageContains is checked last because it needs the full message.
        /// Returns the first message that passes, with its UID, or null.
        /// </summary>
        private async Task<KeyValuePair<UniqueId, MimeMessage>?> GetEmailMessageWithClientSideFiltersAsync(IMailFolder mailFolder, List<EmailMonitoringFilterParameter> filterParameters, CancellationToken cancellationToken)
        {
            // Headers and UIDs are always needed for the header filters and for fetching the full
            // message later; extra items are requested only when a filter uses them.
            var fetchOptions =
                MessageSummaryItems.Headers |
                MessageSummaryItems.UniqueId;

            // Add date if date filtering is needed
            if (filterParameters.Any(a => a.FilterName == "SentSince") ||
                filterParameters.Any(a => a.FilterName == "SentBefore"))
            {
                fetchOptions |= MessageSummaryItems.InternalDate;
            }

            // Add body structure if attachment filtering is needed
            if (filterParameters.Any(a => a.FilterName == "AttachmentsContain"))
            {
                fetchOptions |= MessageSummaryItems.BodyStructure;
            }

            // Only the unread state is searched on the server, because a search with more criteria
            // is what may be refused.
            var query = SearchQuery.NotSeen;

            IList<UniqueId> uids = await mailFolder.SearchAsync(query, cancellationToken);
            // A single FETCH retrieves summaries for all unread UIDs, so a large unread backlog
            // costs one big response.
            IList<IMessageSummary> messages = await mailFolder.FetchAsync(uids, fetchOptions, cancellationToken: cancellationToken);

            // Apply filters in-memory
            foreach (var param in filterParameters.Where(w => w.FilterName != "MessageContains"))
            {
                if (param.FilterName == "FromContains")
                {
                    messages = messages
                        .Where(w => w.Headers[HeaderId.From] is not null && w.Headers[HeaderId.From].ToLower().Contains(param.FilterValue.ToLower()))
                        .ToList();
                }
                else if (param.FilterName == "ToContains")
                {
                    messages = messages
                        .Where(w => w.Headers[HeaderId.To] is not null && w.Headers[HeaderId.To].ToLower().Contains(param.FilterValue.ToLower()))
                        .ToList();
                }
                else if (param.FilterName == "CcContains")
                {
                    messages = messages
                        .Where(w => w.Headers[HeaderId.Cc] is not null && w.Headers[HeaderId.Cc].ToLower().Contains(param.FilterValue.ToLower()))
                        .ToList();
                }
                else if (param.FilterName == "SubjectContains")
                {
                    messages = messages
                        .Where(w => w.Headers[HeaderId.Subject] is not null && w.Headers[HeaderId.Subject].ToLower().Contains(param.FilterValue.ToLower()))
                        .ToList();
                }
                else if (param.FilterName == "SentSince")
                {
                    // DateTime.Parse uses the current culture and throws FormatException on a
                    // value it cannot read, which aborts the lookup.
                    var sentSinceDate = DateTime.Parse(param.FilterValue);
                    messages = messages
                        .Where(w => w.Date >= sentSinceDate)
                        .ToList();
                }
                else if (param.FilterName == "SentBefore")
                {
                    var sentBeforeDate = DateTime.Parse(param.FilterValue);
                    messages = messages
                        .Where(w => w.Date < sentBeforeDate)
                        .ToList();
                }
                else if (param.FilterName == "AttachmentsContain")
                {
                    var fileMask = param.FilterValue;
                    // The shared helper turns a file mask into a Regex; a message passes if any
                    // attachment part's file name matches it, which is why BodyStructure was
                    // fetched.
                    var mask = MailMonitoringMessageHandler.GetRegexFromFileMask(fileMask);
                    messages = messages
                        .Where(w => w.BodyParts.Where(c => c.IsAttachment).Any(a => mask.IsMatch(a.FileName)))
                        .ToList();
                }
            }

            // Stays null when no summary survives the filters or no full message passes the body
            // check.
            KeyValuePair<UniqueId, MimeMessage>? messageData = null;

            // MessageContains values are case-sensitive and must all match; for example values "A"
            // and "B" need both substrings in the text body or in the HTML body, each value
            // checked on its own.
            var messageContainsParameters = filterParameters.Where(w => w.FilterName == "MessageContains");
            if (messageContainsParameters.Count() > 0)
            {
                foreach (var uid in messages.Select(s => s.UniqueId))
                {
                    var fullMessage = await mailFolder.GetMessageAsync(uid, cancellationToken);

                    // && binds tighter than ||, so each value passes if the text body contains it
                    // or the HTML body contains it.
                    if (messageContainsParameters.All(a => fullMessage.TextBody is not null && fullMessage.TextBody.Contains(a.FilterValue) ||
                                                           fullMessage.HtmlBody is not null && fullMessage.HtmlBody.Contains(a.FilterValue)))
                    {
                        messageData = new KeyValuePair<UniqueId, MimeMessage>(uid, fullMessage);
                        break;
                    }
                }
            }
            else if (messages.Any())
            {
                // With no body filter, the first surviving summary in fetch order is downloaded
                // and returned.
                var uid = messages[0].UniqueId;
                var fullMessage = await mailFolder.GetMessageAsync(messages[0].UniqueId, cancellationToken);
                messageData = new KeyValuePair<UniqueId, MimeMessage>(uid, fullMessage);
            }

            return messageData;
        }

        /// <summary>
        /// Returns unread messages in the folder that arrived within the last period minutes and
        /// pass the monitoring filters, downloaded in full and keyed by UID. A server search
        /// narrows by date, the shared primary filter works on fetched summaries, and an optional
        /// body search runs after each full download.
        /// </summary>
        private async Task<Dictionary<UniqueId, MimeMessage>> GetEmailMessagesByPeriodAsync(
            IMailFolder mailFolder,
            int period,
            List<EmailMonitoringFilterParameter> filters,
            CancellationToken cancellationToken)
        {
            var messages = new Dictionary<UniqueId, MimeMessage>();

            // A period of 30 at 10:15 gives a cutoff of 09:45; zero gives now, and a negative
            // period moves the cutoff into the future.
            var timeSince = _dateTimeProvider.Now.AddMinutes(-period);

            // IMAP date search has day granularity, so only the calendar date is sent: a cutoff of
            // 23:40 taken at 00:10 searches from the previous day. The exact cutoff is handled by
            // the primary filter below.
            var query = SearchQuery.NotSeen.And(SearchQuery.DeliveredAfter(timeSince.Date));

            IList<UniqueId> uids = await mailFolder.SearchAsync(query, cancellationToken);

            if (uids.Any())
            {
                var fetchOptions =
                    MessageSummaryItems.Headers |
                    MessageSummaryItems.InternalDate |
                    MessageSummaryItems.UniqueId;

                // Attachment file names live in the body structure, which is fetched only when an
                // attachment filter needs it.
                if (filters.Exists(p => p.FilterName == "AttachmentsContain"))
                {
                    fetchOptions |= MessageSummaryItems.BodyStructure;
                }

                IList<IMessageSummary>? uidsWithAddresses = await mailFolder.FetchAsync(
                    uids,
                    fetchOptions,
                    cancellationToken);

                if (uidsWithAddresses is not null)
                {
                    // Only the first MessageContains filter is used here; any others in the list
                    // are ignored.
                    var bodySearchParam = filters.Find(p => p.FilterName == "MessageContains")?.FilterValue;

                    // Receives the exact cutoff and the full filter list and returns the UIDs that
                    // pass, working only on the fetched summaries.
                    var messageIds = MailMonitoringMessageHandler.ApplyPrimaryFilter(uidsWithAddresses.ToList(), timeSince, filters);

                    foreach (var messageId in messageIds)
                    {
                        // GetMessageAsync downloads the FULL message including all attachments.
                        var message = await mailFolder.GetMessageAsync(messageId, cancellationToken);

                        // A null search value passes every message; otherwise the case-sensitive
                        // substring must appear in the text body or the HTML body.
                        if (bodySearchParam is null ||
                            (!string.IsNullOrEmpty(message.TextBody) && message.TextBody.Contains(bodySearchParam)) ||
                            (!string.IsNullOrEmpty(message.HtmlBody) && message.HtmlBody.Contains(bodySearchParam)))
                        {
                            messages.Add(messageId, message);
                        }
                    }
                }
            }

            return messages;
        }

        /// <summary>
        /// Asynchronously retrieves a list of folder IDs and fills it's subfolder's names
        /// recursivelly by mutation.
        /// </summary>
        /// <param name="result">
        /// The list where subfolder IDs are added. It'll be filled recursively, which means
        /// this parameter will be filled.
        /// </param>
        /// <param name="mailFolder">The mail folder.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// A Task that returns a list of string values containing the subfolder IDs for a given
        /// mail folder.
        /// </returns>
        private async Task GetImapSubfoldersRecursiveAsync(List<string> result, IMailFolder mailFolder, CancellationToken cancellationToken = default)
        {
            // Subfolders are listed before the name is added, but the parent's name still comes
            // before any child's, because children are added only in the recursive calls that
            // follow.
            var subfolders = await mailFolder.GetSubfoldersAsync(false, cancellationToken);
            // The folder passed in is included too, so the root of the walk is the first entry.
            result.Add(mailFolder.FullName);

            foreach (var subfolder in subfolders)
            {
                await GetImapSubfoldersRecursiveAsync(result, subfolder, cancellationToken);
            }
        }

        /// <summary>
        /// Asynchronously connects to an IMAP server and authenticates into it.
        /// </summary>
        /// <param name="mailSettings">The mail server's settings.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>An authenticated ImapClient instance.</returns>
        private async Task<ImapClient> GetAuthenticatedImapClientAsync(
            MailSettings mailSettings,
            CancellationToken cancellationToken = default)
        {
            // The client is not disposed here on success; ownership passes to the caller, which
            // disposes it in a using block.
            var client = new ImapClient();

            try
            {
                // A TLS handshake failure is retried once below; any other connect failure
                // propagates to the caller.
                await client.ConnectAsync(mailSettings.Host, mailSettings.Port, mailSettings.EnableSsl, cancellationToken);
            }
            catch (SslHandshakeException ex)
            {
                // Retry the connection without the certificate revocation check.
                _logger.LogWarning(ex, "Revocation check failed — connected without revocation validation.");
                // The second attempt turns off the certificate revocation check for this client
                // only.
                client.CheckCertificateRevocation = false;

                await client.ConnectAsync(mailSettings.Host, mailSettings.Port, mailSettings.EnableSsl, cancellationToken);
            }

            // Login is tried first and Email second, both with the same Password.
            try
            {
                // Try authentication with username first
                await client.AuthenticateAsync(mailSettings.Login, mailSettings.Password, cancellationToken);
            }
            catch (Exception ex)
            {
                // If username failed, try with email address (backward compatibility)
                _logger.LogWarning(ex, "Authentication failed with UserName, retrying with Email for host {Host}", mailSettings.Host);

                // If the Email attempt also fails, the session is ended and that second exception
                // is rethrown, so the caller sees the last failure.
                try
                {
                    await client.AuthenticateAsync(mailSettings.Email, mailSettings.Password, cancellationToken);
                }
                catch
                {
                    await client.DisconnectAsync(true, cancellationToken);
                    throw;
                }
            }

            // Returned connected and authenticated; the caller must disconnect and dispose it.
            return client;
        }
    }
}
