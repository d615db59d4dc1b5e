/*
 * Mail connection settings for a protocol, a host and an optional port, with an SSL flag and the
 * account email. It has two nullable credential sets: one user name and password, one for Office
 * 365.
 */
using GalmeRo.Common.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models;

public record ProtocolSettingsModel
{
    public MailProtocols Protocol { get; set; }
    public bool UseOffice365 { get; set; }

    public string Host { get; set; }
    public int? Port { get; set; }

    public bool UseSsl { get; set; }

    public string Email { get; set; }

    public UserCredentials? Credentials { get; set; }
    public Office365Credentials? Office365Credentials { get; set; }
}

public record UserCredentials(string UserName, string Password);
