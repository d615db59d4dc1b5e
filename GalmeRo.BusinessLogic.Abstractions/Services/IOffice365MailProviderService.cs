namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    /// <summary>
    /// Mail provider over Microsoft Graph, for Office 365 accounts.
    /// </summary>
    public interface IOffice365MailProviderService : IMailProviderService
    {
    }
}
