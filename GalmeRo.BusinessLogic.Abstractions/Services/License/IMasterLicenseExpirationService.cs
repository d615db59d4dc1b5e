namespace GalmeRo.BusinessLogic.Abstractions.Services.License
{
    /// <summary>
    /// Tracks how soon the current Master licence expires.
    /// </summary>
    public interface IMasterLicenseExpirationService
    {
        /// <summary>
        /// Checks days until expiration of current Master license
        /// </summary>
        Task CheckDaysUntilExpiration();

        /// <summary>
        /// Days till current Master license expiration. Type="int" when Integer limit exceeded time until license expiration is longer than 2147483647 seconds.
        /// 2147483647 seconds exceeds 24855.1302662037037037037 days
        /// </summary>
        int? DaysTillLicenseExpiration { get; }

        /// <summary>
        /// If license missing returns true 
        /// </summary>
        bool IsLicenseMissing { get; }

        /// <summary>
        /// Returns Master UID
        /// </summary>
        string MasterUid { get; }
    }
}
