namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    /// <summary>
    /// Mail provider over System.Net.Mail (SMTP only; used for port 587 with SSL when the OldMailClient feature is on).
    /// </summary>
    public interface ISystemNetMailProviderService : IMailProviderService
    {
    }
}
