/*
 * Polls an IMAP mailbox at a fixed interval and publishes each unseen message as a custom event of
 * the configured type, with the message encoded as JSON. ExecuteAsync validates the configuration
 * and then loops. Each pass of ProcessNewEmailsAsync opens a new DI scope and a new IMAP
 * connection, searches for unseen messages, drops those already published, publishes up to
 * MaxMessagesPerPoll of them and can flag them Seen. The only state carried between polls is the
 * set of published UIDs and the folder's UIDVALIDITY.
 */
using System.Text.Json;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MimeKit;
using GalmeRo.EventHandling.Abstractions.Services;

namespace GalmeRo.EventHandling.ExternalSources.Email;

/// <summary>
/// Background service that monitors an email mailbox and publishes new emails as events
/// </summary>
public class EmailListenerService : BackgroundService
{
    private readonly EmailConfiguration _config;
    private readonly ILogger<EmailListenerService> _logger;

    private readonly IServiceProvider _serviceProvider;

    /// <summary>
    /// Holds the UIDs published by this process. A message stays unseen when MarkAsRead is off or
    /// flagging fails, and this set stops it from being published again on every poll. The set
    /// lives only in memory, so unseen messages are published again after a restart.
    /// </summary>
    private readonly HashSet<uint> _publishedUids = new();
    /// <summary>
    /// UID numbers are only comparable while UIDVALIDITY stays the same. The field starts at 0, and
    /// a change in the value discards every remembered UID.
    /// </summary>
    private uint _uidValidity;

    public EmailListenerService(
        IServiceProvider serviceProvider,
        IOptions<EmailConfiguration> config,
        ILogger<EmailListenerService> logger)
    {
        _serviceProvider = serviceProvider;
        _config = config.Value;
        _logger = logger;
    }

    /// <summary>
    /// Returns without polling when the listener is disabled or EventTypeId is not positive. The
    /// service then stays idle until shutdown.
    /// </summary>
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        if (!_config.Enabled)
        {
            _logger.LogInformation("Email listener is disabled in configuration");
            return;
        }

        if (_config.EventTypeId <= 0)
        {
            _logger.LogWarning("Email listener is enabled but EventTypeId is not configured");
            return;
        }

        _logger.LogInformation(
            "Email listener started. Monitoring mailbox: {Username}, poll interval: {Interval}s",
            _config.Username,
            _config.PollIntervalSeconds);

        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                await ProcessNewEmailsAsync(stoppingToken);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error processing emails from {Username}", _config.Username);
            }

            // Runs after every pass, failed or not, so an unreachable server is retried every
            // PollIntervalSeconds (default 30). On shutdown the delay throws
            // OperationCanceledException, which ends ExecuteAsync.
            await Task.Delay(TimeSpan.FromSeconds(_config.PollIntervalSeconds), stoppingToken);
        }

        _logger.LogInformation("Email listener stopped");
    }

    private async Task ProcessNewEmailsAsync(CancellationToken cancellationToken)
    {
        // A scope is created per poll and disposed at the end of the method, so any scoped
        // dependencies of the bus live for exactly one poll.
        using var scope = _serviceProvider.CreateScope();
        var eventBus = scope.ServiceProvider.GetRequiredService<IEventBus>();

        // A fresh client is connected for each poll and disposed afterwards, so no connection is
        // held open between polls.
        using var client = new ImapClient();

        try
        {
            // Connect to IMAP server
            await client.ConnectAsync(_config.Host, _config.Port, _config.UseSsl, cancellationToken);
            await client.AuthenticateAsync(_config.Username, _config.Password, cancellationToken);

            // Open the inbox folder
            var folder = await client.GetFolderAsync(_config.FolderName, cancellationToken);
            // Write access is needed so that AddFlagsAsync can set the Seen flag.
            await folder.OpenAsync(MailKit.FolderAccess.ReadWrite, cancellationToken);

            // Search for unseen (new) messages
            var uids = await folder.SearchAsync(SearchQuery.NotSeen, cancellationToken);

            // Unseen messages already published are tracked so they are not published again.
            if (folder.UidValidity != _uidValidity)
            {
                _uidValidity = folder.UidValidity;
                _publishedUids.Clear();
            }
            // Example: the set holds {5,7} and the search returns {7,9}. The intersection leaves
            // {7}, which removes UIDs that are no longer unseen and keeps the set from growing.
            // The filter then leaves only 9 to publish.
            _publishedUids.IntersectWith(uids.Select(u => u.Id));
            uids = uids.Where(u => !_publishedUids.Contains(u.Id)).ToList();

            if (uids.Count == 0)
            {
                _logger.LogTrace("No new emails found in {Mailbox}", _config.Username);
                await client.DisconnectAsync(true, cancellationToken);
                return;
            }

            _logger.LogInformation("Found {Count} new email(s) in {Mailbox}", uids.Count, _config.Username);

            // Fetch and process messages
            var uidsToProcess = uids.Take(_config.MaxMessagesPerPoll).ToList();

            // Only the first MaxMessagesPerPoll UIDs are handled. The rest stay unseen and are
            // picked up on later polls; for example, 25 new messages at the default of 10 take
            // three polls (10, 10, 5). The count logged above is the full total.
            foreach (var uid in uidsToProcess)
                try
                {
                    // Each message has its own try block. A failure is logged, and the UID is not
                    // recorded, so that message is tried again on the next poll.
                    var message = await folder.GetMessageAsync(uid, cancellationToken);

                    var emailData = new
                    {
                        from = message.From.ToString(),
                        to = message.To.ToString(),
                        cc = message.Cc?.ToString(),
                        subject = message.Subject ?? "",
                        body = message.TextBody ?? "",
                        htmlBody = message.HtmlBody,
                        date = message.Date.UtcDateTime,
                        messageId = message.MessageId ?? "",
                        inReplyTo = message.InReplyTo,
                        hasAttachments = message.Attachments.Any(),
                        attachments = message.Attachments.Select(a => new
                        {
                            fileName = a.ContentDisposition?.FileName ?? "unknown",
                            contentType = a.ContentType.MimeType,
                            size = (a as MimePart)?.Content?.Stream?.Length
                        }).ToList()
                    };

                    var metadata = new Dictionary<string, object>
                    {
                        ["mailboxName"] = _config.Username,
                        ["folder"] = _config.FolderName,
                        ["source"] = "email_listener",
                        ["uid"] = uid.ToString()
                    };

                    // Publish to event bus
                    await eventBus.PublishCustomEventAsync(
                        _config.EventTypeId,
                        JsonSerializer.Serialize(emailData),
                        metadata,
                        cancellationToken);

                    // Recorded right after publishing and before the Seen flag is set. If flagging
                    // then fails, the message is still not republished by this process.
                    _publishedUids.Add(uid.Id);

                    _logger.LogInformation(
                        "Email event published: '{Subject}' from {From}",
                        message.Subject,
                        message.From);

                    // Mark as read if configured
                    if (_config.MarkAsRead) await folder.AddFlagsAsync(uid, MailKit.MessageFlags.Seen, true, cancellationToken);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error processing email UID {Uid}", uid);
                }

            await client.DisconnectAsync(true, cancellationToken);
        }
        catch (Exception ex)
        {
            // Catches connection, authentication, folder and search errors. The log names host and
            // port whatever the step that failed.
            _logger.LogError(ex, "Error connecting to email server {Host}:{Port}", _config.Host, _config.Port);

            // Disconnects only a live connection. An error thrown here reaches the catch in
            // ExecuteAsync.
            if (client.IsConnected) await client.DisconnectAsync(true, cancellationToken);
        }
    }
}
