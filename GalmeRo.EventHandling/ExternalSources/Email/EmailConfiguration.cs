namespace GalmeRo.EventHandling.ExternalSources.Email;

/// <summary>
/// Configuration for email listener
/// </summary>
public class EmailConfiguration
{
    /// <summary>
    /// Whether the email listener is enabled
    /// </summary>
    public bool Enabled { get; set; }

    /// <summary>
    /// IMAP server host
    /// </summary>
    public string Host { get; set; } = string.Empty;

    /// <summary>
    /// IMAP server port (default: 993 for SSL, 143 for non-SSL)
    /// </summary>
    public int Port { get; set; } = 993;

    /// <summary>
    /// Whether to use SSL/TLS
    /// </summary>
    public bool UseSsl { get; set; } = true;

    /// <summary>
    /// Email username/address
    /// </summary>
    public string Username { get; set; } = string.Empty;

    /// <summary>
    /// Email password or app-specific password
    /// </summary>
    public string Password { get; set; } = string.Empty;

    /// <summary>
    /// Event type ID to publish emails to
    /// </summary>
    public long EventTypeId { get; set; }

    /// <summary>
    /// Polling interval in seconds (how often to check for new emails)
    /// </summary>
    public int PollIntervalSeconds { get; set; } = 30;

    /// <summary>
    /// Mailbox folder to monitor (default: INBOX)
    /// </summary>
    public string FolderName { get; set; } = "INBOX";

    /// <summary>
    /// Whether to mark emails as read after processing
    /// </summary>
    public bool MarkAsRead { get; set; } = true;

    /// <summary>
    /// Maximum number of new messages to process per poll
    /// </summary>
    public int MaxMessagesPerPoll { get; set; } = 10;
}
