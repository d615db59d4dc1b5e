namespace GalmeRo.Workflows.Contracts.Models.Parameters;

/// <summary>
/// Basic properties of a mail account.
/// </summary>
public sealed record MailAccount
{
    /// <summary>
    /// The unique identifier of the mail account.
    /// </summary>
    public long Id { get; set; }
    
    /// <summary>
    /// The mail account name.
    /// </summary>
    public string Account { get; set; }

    /// <summary>
    /// The fully qualified and unique mail account host name with possible appended host port number.
    /// </summary>
    public string Host { get; set; }
}
