namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    /// <summary>
    /// Mail provider over MailKit (SMTP and IMAP).
    /// </summary>
    public interface IMailKitProviderService : IMailProviderService
    {
    }
}
