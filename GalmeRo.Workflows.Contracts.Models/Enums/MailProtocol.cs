namespace GalmeRo.Workflows.Contracts.Models.Enums;

/// <summary>
/// Протокол подключения к почтовому серверу
/// </summary>
public enum MailProtocol
{
    /// <summary>
    /// Smtp and Imap take 1 and 2 implicitly; reordering them changes stored numbers.
    /// </summary>
    Undefined=0,
    Smtp,
    Imap
}
