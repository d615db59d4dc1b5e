/*
 * Sends and reads the mail of an Office 365 mailbox through Microsoft Graph. Each public method
 * builds its own Graph client from the account's extended settings (client-secret credential, user
 * object id) and the configured base URL, and disposes it when done. Reading fetches every page of
 * a filtered message list, checks the messages against the monitoring filters in order and marks
 * the one it returns as read. Folders are addressed by id; a slash-separated path of display names
 * is resolved level by level. Confirmation answers come from unread inbox mails whose subject
 * contains the activity key and parses as JSON with a "path" value.
 */
using System.Globalization;
using System.Text.Json.Nodes;
using Azure.Identity;
using Master.Common;
using Microsoft.Extensions.Configuration;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using Microsoft.Graph.Users.Item.SendMail;

using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Validation;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.SerializationTypes;
using GalmeRo.Common.ViewModels;
using GalmeRo.Workflows.Core.Activities;

using ProviderModels = GalmeRo.BusinessLogic.Abstractions.Models.MailProviders;

namespace GalmeRo.BusinessLogic.Services;

/// <summary>
/// Mail provider over Microsoft Graph for Office 365 accounts. The tenant, client id, client secret
/// and user object id come from the account's extended settings; the Graph base URL comes from the
/// "Office365:GraphBaseUrl" setting.
/// </summary>
public class Office365MailProviderService : IOffice365MailProviderService
{
    /// <summary>
    /// The setting is read once in the constructor, so a changed value only reaches new instances
    /// of the service.
    /// </summary>
    private const string GraphBaseUrlKey = "Office365:GraphBaseUrl";
    /// <summary>
    /// Graph accepts the well-known name "inbox" in place of a folder id, which is why
    /// GetFolderIdAsync can return it as an id.
    /// </summary>
    private const string InboxFolderName = "inbox";
    /// <summary>
    /// The same separator joins paths in AddFolderPathsRecursiveAsync and splits them in
    /// GetFolderIdAsync, so a listed path resolves back to its folder.
    /// </summary>
    private const char FolderPathSeparator = '/';

    private readonly IGraphServiceClientFactory _graphServiceClientFactory;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly string? _graphBaseUrl;

    public Office365MailProviderService(IGraphServiceClientFactory graphServiceClientFactory,
        IDateTimeProvider dateTimeProvider, IConfiguration configuration)
    {
        _graphServiceClientFactory = graphServiceClientFactory;
        _dateTimeProvider = dateTimeProvider;
        _graphBaseUrl = configuration[GraphBaseUrlKey];
    }

    public async Task SendMailAsync(ProviderModels.MailSettings mailSettings, string subject, string body, string emailTo,
        CancellationToken cancellationToken = default)
    {
        var (client, userId) = CreateClient(mailSettings);
        using (client)
        {
            // The body is sent as HTML to a single To recipient.
            var requestBody = new SendMailPostRequestBody
            {
                Message = new Message
                {
                    Subject = subject,
                    Body = new ItemBody { ContentType = BodyType.Html, Content = body },
                    ToRecipients = [new Recipient { EmailAddress = new EmailAddress { Address = emailTo } }]
                }
            };

            await client.Users[userId].SendMail.PostAsync(requestBody, cancellationToken: cancellationToken);
        }
    }

    /// <summary>
    /// Finds the oldest unread message received within the last <paramref name="period"/> minutes
    /// that passes every filter; null when there is none.
    /// </summary>
    public async Task<EmailMessageData?> GetMailAsync(ProviderModels.MailSettings mailSettings, string mailFolderName,
        bool markAsRead, int period, List<EmailMonitoringFilterParameter> filterParameters,
        CancellationToken cancellationToken = default)
    {
        var (client, userId) = CreateClient(mailSettings);
        using (client)
        {
            // Resolving the folder first means an unknown folder path throws before any message is
            // read.
            var folderId = await GetFolderIdAsync(client, userId, mailFolderName, cancellationToken);

            // The cutoff is Now minus period minutes, written with a literal 'Z' and no
            // conversion. For example, 10:30 and a period of 15 give "...T10:15:00Z".
            var timeSince = _dateTimeProvider.Now.AddMinutes(-period)
                .ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
            // Graph requires the $orderby property to lead the $filter.
            var messages = await GetMessagesAsync(client, userId, folderId,
                $"receivedDateTime ge {timeSince} and isRead eq false", "receivedDateTime", cancellationToken);

            foreach (var message in messages)
            {
                if (!await MatchesFiltersAsync(client, userId, message, filterParameters, cancellationToken))
                    continue;

                // Only the returned message is marked read. Unread messages that fail the filters
                // stay unread and are checked again on the next call.
                if (markAsRead)
                {
                    await MarkAsReadAsync(client, userId, message.Id, cancellationToken);
                }

                // Recipients are joined with "; ", and a recipient without an address adds an
                // empty part.
                return new EmailMessageData
                {
                    Subject = message.Subject,
                    MessageBody = message.Body?.Content,
                    Senders = message.From?.EmailAddress?.Address,
                    Receivers = string.Join("; ", (message.ToRecipients ?? []).Select(s => s.EmailAddress?.Address)),
                    CopiedTo = string.Join("; ", (message.CcRecipients ?? []).Select(s => s.EmailAddress?.Address)),
                };
            }

            // Null covers both cases: nothing unread inside the window, or no unread message
            // passing the filters.
            return null;
        }
    }

    /// <summary>
    /// Lists every mail folder as a path of display names joined with '/'.
    /// </summary>
    public async Task<IEnumerable<string>> GetFolderHierarchyAsync(ProviderModels.MailSettings mailSettings,
        CancellationToken cancellationToken = default)
    {
        var (client, userId) = CreateClient(mailSettings);
        using (client)
        {
            var directories = new List<string>();
            // The walk starts at the top-level folders (null parent) with an empty parent path.
            await AddFolderPathsRecursiveAsync(directories, client, userId, null, string.Empty, cancellationToken);
            return directories;
        }
    }

    public async Task<IEnumerable<ConfirmationPathModel>> GetConfirmationPathAsync(ProviderModels.MailSettings mailSettings,
        List<ConfirmationPathRequest> activityKeyList, CancellationToken cancellationToken = default)
    {
        var confirmationPaths = new List<ConfirmationPathModel>();

        var (client, userId) = CreateClient(mailSettings);
        using (client)
        {
            foreach (var request in activityKeyList)
            {
                // The text form of the instance and activity key is what the subject is searched
                // for.
                var activityKey = new ActivityUniqueKey(request.WorkflowInstanceId, request.ActivityId).ToString();
                // The server-side filter keeps unread inbox mails whose subject contains both the
                // text 'activityKey' and the key value. No order is requested.
                var messages = await GetMessagesAsync(client, userId, InboxFolderName,
                    $"isRead eq false and contains(subject, 'activityKey') and contains(subject, '{activityKey}')",
                    null, cancellationToken);

                // The key check is repeated here, ignoring case, and the first remaining mail in
                // returned order is used.
                var confirmationEmail = messages.FirstOrDefault(m =>
                    m.Subject != null && m.Subject.Contains(activityKey, StringComparison.OrdinalIgnoreCase));
                if (confirmationEmail is null)
                    continue;

                JsonNode? jsonText = null;
                try
                {
                    // The whole subject is parsed as JSON, and the answer is taken from its "path"
                    // property.
                    jsonText = JsonNode.Parse(confirmationEmail.Subject);
                }
                catch (System.Text.Json.JsonException)
                {
                    // A subject that is not JSON gives no path; the mail is still marked read.
                }
                // A missing or empty path adds no model, but the mail is still marked read below,
                // so it is not picked up again.
                var path = jsonText?["path"]?.GetValue<string>();
                if (!string.IsNullOrEmpty(path))
                {
                    confirmationPaths.Add(new ConfirmationPathModel
                    {
                        Email = confirmationEmail.From?.EmailAddress?.Address,
                        Path = path,
                        ActivityId = request.ActivityId,
                        WorkflowInstanceId = request.WorkflowInstanceId,
                        WorkflowSchemaId = request.WorkflowSchemaId
                    });
                }

                // The mail is marked read whether or not it gave a path.
                await MarkAsReadAsync(client, userId, confirmationEmail.Id, cancellationToken);
            }
        }

        // Only requests with a usable answer appear in the result, in the order of
        // activityKeyList.
        return confirmationPaths;
    }

    /// <summary>
    /// Reads the inbox folder of the mailbox; a failure is thrown, as with the MailKit provider.
    /// </summary>
    public async Task<bool> CheckImapConnectionAsync(ProviderModels.MailSettings mailSettings,
        CancellationToken cancellationToken = default)
    {
        var (client, userId) = CreateClient(mailSettings);
        using (client)
        {
            // Any Graph error propagates, so true is returned only after the inbox was read.
            await client.Users[userId].MailFolders[InboxFolderName].GetAsync(cancellationToken: cancellationToken);
            return true;
        }
    }

    private (GraphServiceClient client, string userId) CreateClient(ProviderModels.MailSettings mailSettings)
    {
        var office365Settings = ExtendedSettingsConverter.FromExtendedSettingsWrapper<Office365SettingsModel>(mailSettings.ExtendedSettings);
        var credential = new ClientSecretCredential(office365Settings.TenantId, office365Settings.ClientId, office365Settings.ClientSecret);

        var client = _graphServiceClientFactory.GetGraphServiceClient(credential);
        // Each client gets the configured base URL before its first request.
        client.RequestAdapter.BaseUrl = _graphBaseUrl;

        // The object id is the user addressed by Users[userId] in every request of the calling
        // method.
        return (client, office365Settings.UserObjectId);
    }

    private static async Task<List<Message>> GetMessagesAsync(GraphServiceClient client, string userId, string folderId,
        string filter, string? orderBy, CancellationToken cancellationToken)
    {
        var page = await client.Users[userId].MailFolders[folderId].Messages.GetAsync(requestConfiguration =>
        {
            requestConfiguration.QueryParameters.Filter = filter;
            if (orderBy != null)
            {
                requestConfiguration.QueryParameters.Orderby = [orderBy];
            }
            // Text bodies, as the MailKit provider prefers the text part over the HTML one.
            requestConfiguration.Headers.Add("Prefer", "outlook.body-content-type=\"text\"");
        }, cancellationToken);

        var messages = new List<Message>();
        if (page == null)
            return messages;

        // The iterator follows the next-page links. Its callback returns true to keep going, so
        // every page ends up in the list.
        var iterator = PageIterator<Message, MessageCollectionResponse>.CreatePageIterator(client, page, message =>
        {
            messages.Add(message);
            return true;
        });
        await iterator.IterateAsync(cancellationToken);

        return messages;
    }

    private static async Task<List<MailFolder>> GetFoldersAsync(GraphServiceClient client, string userId,
        string? parentFolderId, CancellationToken cancellationToken)
    {
        // A null parent lists the top-level folders; otherwise the child folders of that folder
        // are listed.
        var page = parentFolderId == null
            ? await client.Users[userId].MailFolders.GetAsync(cancellationToken: cancellationToken)
            : await client.Users[userId].MailFolders[parentFolderId].ChildFolders.GetAsync(cancellationToken: cancellationToken);

        var folders = new List<MailFolder>();
        if (page == null)
            return folders;

        var iterator = PageIterator<MailFolder, MailFolderCollectionResponse>.CreatePageIterator(client, page, folder =>
        {
            folders.Add(folder);
            return true;
        });
        await iterator.IterateAsync(cancellationToken);

        return folders;
    }

    private static async Task AddFolderPathsRecursiveAsync(List<string> result, GraphServiceClient client, string userId,
        string? parentFolderId, string parentPath, CancellationToken cancellationToken)
    {
        foreach (var folder in await GetFoldersAsync(client, userId, parentFolderId, cancellationToken))
        {
            var path = string.IsNullOrEmpty(parentPath) ? folder.DisplayName : $"{parentPath}{FolderPathSeparator}{folder.DisplayName}";
            result.Add(path);

            // Only folders that report children are descended into. A null ChildFolderCount
            // compares as false, so such a folder is not descended into.
            if (folder.ChildFolderCount > 0)
            {
                await AddFolderPathsRecursiveAsync(result, client, userId, folder.Id, path, cancellationToken);
            }
        }
    }

    /// <summary>
    /// An empty name means the inbox; otherwise the path from GetFolderHierarchyAsync is walked
    /// folder by folder. A missing folder throws, as MailKit's GetFolderAsync does.
    /// </summary>
    private static async Task<string> GetFolderIdAsync(GraphServiceClient client, string userId, string mailFolderName,
        CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(mailFolderName))
            return InboxFolderName;

        string? folderId = null;
        // For "Inbox/Orders", "Inbox" is looked up among the top-level folders and "Orders" among
        // its children. The match is an exact, case-sensitive display name, and the first match
        // wins.
        foreach (var name in mailFolderName.Split(FolderPathSeparator))
        {
            var folders = await GetFoldersAsync(client, userId, folderId, cancellationToken);
            folderId = folders.FirstOrDefault(f => f.DisplayName == name)?.Id
                       ?? throw new InvalidOperationException($"Mail folder '{mailFolderName}' not found");
        }

        // Split always gives at least one segment, so after the loop folderId holds a found id.
        return folderId!;
    }

    /// <summary>
    /// Applies the same filter names as MailMonitoringMessageHandler plus the body filter
    /// "MessageContains"; unknown names pass.
    /// </summary>
    private static async Task<bool> MatchesFiltersAsync(GraphServiceClient client, string userId, Message message,
        List<EmailMonitoringFilterParameter> filters, CancellationToken cancellationToken)
    {
        foreach (var filter in filters)
        {
            // A null value counts as empty, and an empty value matches any non-null text in the
            // Contains filters.
            var value = filter.FilterValue ?? string.Empty;
            // The date filters use DateTime.Parse with the current culture, so a value that does
            // not parse throws out of GetMailAsync. A message without SentDateTime fails both date
            // filters. "MessageContains" compares case-sensitively, unlike the other text filters.
            var matches = filter.FilterName switch
            {
                "FromContains" => Contains(FormatAddress(message.From?.EmailAddress), value),
                "ToContains" => Contains(FormatAddresses(message.ToRecipients), value),
                "CcContains" => Contains(FormatAddresses(message.CcRecipients), value),
                "SubjectContains" => Contains(message.Subject, value),
                "SentSince" => message.SentDateTime >= DateTime.Parse(value),
                "SentBefore" => message.SentDateTime < DateTime.Parse(value),
                "MessageContains" => message.Body?.Content != null && message.Body.Content.Contains(value),
                "AttachmentsContain" => await HasMatchingAttachmentAsync(client, userId, message, value, cancellationToken),
                _ => true
            };

            // The first failing filter ends the check, and an empty filter list lets every message
            // pass.
            if (!matches)
                return false;
        }

        return true;
    }

    private static async Task<bool> HasMatchingAttachmentAsync(GraphServiceClient client, string userId, Message message,
        string fileMask, CancellationToken cancellationToken)
    {
        // Checking HasAttachments first saves a Graph request for messages without attachments.
        if (message.HasAttachments != true)
            return false;

        var mask = MailMonitoringMessageHandler.GetRegexFromFileMask(fileMask);
        // Only the attachment names are requested ($select), since the mask is tested against the
        // name alone.
        var attachments = await client.Users[userId].Messages[message.Id].Attachments.GetAsync(
            requestConfiguration => requestConfiguration.QueryParameters.Select = ["name"], cancellationToken);

        // A null response or an empty list gives false.
        return attachments?.Value?.Any(a => a.Name != null && mask.IsMatch(a.Name)) == true;
    }

    private static Task MarkAsReadAsync(GraphServiceClient client, string userId, string messageId,
        CancellationToken cancellationToken)
    {
        // The PATCH body sets only IsRead, so only that property of the message changes.
        return client.Users[userId].Messages[messageId].PatchAsync(new Message { IsRead = true },
            cancellationToken: cancellationToken);
    }

    private static bool Contains(string? text, string value) =>
        text is not null && text.Contains(value, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Gives the display name followed by the address in angle brackets, so a From or To filter can
    /// match either part.
    /// </summary>
    private static string? FormatAddress(EmailAddress? address) =>
        address is null ? null : $"{address.Name} <{address.Address}>";

    /// <summary>
    /// Recipients are joined with ", ", and a recipient without an address object adds an empty
    /// part.
    /// </summary>
    private static string FormatAddresses(List<Recipient>? recipients) =>
        string.Join(", ", (recipients ?? []).Select(r => FormatAddress(r.EmailAddress)));
}
