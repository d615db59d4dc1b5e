using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// One server endpoint (SMTP or IMAP) of a mail account; deleted together with the account.
/// </summary>
public class MailAccountSettingsProtocol : IEntity
{
    [Key]
    public long Id { get; set; }

    public long MailAccountSettingsId { get; set; }

    public MailProtocols Protocol { get; set; }

    [MaxLength(50)]
    public string? Host { get; set; }

    public int Port { get; set; }

    public bool EnableSsl { get; set; }

    public bool AnonymousAuthentication { get; set; }

    [MaxLength(100)]
    public string? Login { get; set; }

    public string? Password { get; set; }

    [MaxLength(100)]
    public string? Email { get; set; }
}
