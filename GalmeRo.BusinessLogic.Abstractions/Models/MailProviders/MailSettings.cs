/*
 * Turns a mail account's settings for one protocol into the flat values a mail client connects
 * with. The parameterless constructor leaves every field unset, while the other always reads host
 * and port from the account's entry for that protocol. ExtendedSettings is set by neither
 * constructor.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Abstractions.Models.MailProviders;

/// <summary>
/// Типизированная настройка почтового провайдера
/// </summary>
public class MailSettings
{
    public string Login { get; set; }

    public string Email { get; set; }

    /// <summary>
    /// Uses Email when it is not null and falls back to Login otherwise.
    /// </summary>
    public string Username => Email ?? Login;

    public string Password { get; set; }

    public string Host { get; set; }

    public int Port { get; set; }

    public bool EnableSsl { get; set; }

    public bool AnonymousAuthentication { get; set; }
 
    public ExtendedSettings ExtendedSettings { get; set; }

    public MailSettings()
    {

    }
    
    public MailSettings(MailAccountSettings mailAccount, MailProtocols mailProtocol)
    {
        var opts = mailAccount[mailProtocol];

        this.Port = opts.Port;
        this.Host = opts.Host;

        // With separate credentials, login, password, SSL and anonymous flag come from the
        // protocol entry; otherwise they come from the account itself, and anonymous
        // authentication is switched off.
        if (mailAccount.UseDifferentEmailCredentials)
        {
            this.Email = opts.Email;
            this.Login = opts.Login;
            this.Password = opts.Password;
            this.EnableSsl = opts.EnableSsl;
            this.AnonymousAuthentication = opts.AnonymousAuthentication;
        }
        else
        {
            this.Email = mailAccount.Email;
            this.Login = mailAccount.Login;
            this.Password = mailAccount.Password;
            this.EnableSsl = mailAccount.EnableSsl;
            this.AnonymousAuthentication = false;
        }
    }
}
