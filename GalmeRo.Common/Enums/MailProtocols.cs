namespace GalmeRo.Common.Enums;

/// <summary>
/// Protocol of a mail account endpoint. Smtp is 1 and Imap is 2, as the Add_MailAccounts
/// migration writes them; NotSet means no protocol restriction.
/// </summary>
public enum MailProtocols
{
    NotSet = 0,
    Smtp = 1,
    Imap = 2,
    Exchange = 3
}
