using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Services.Abstractions;

namespace GalmeRo.BusinessLogic.Services.BlazorMonitoringWidgetServices
{
    /// <summary>
    /// Service for calculating active users for activity tile.
    /// </summary>
    public class ActiveUserWidgetService : IActiveUserWidgetService
    {
        private readonly IUserActivityService _userActivityService;

        public ActiveUserWidgetService(IUserActivityService userActivityService)
        {
            _userActivityService = userActivityService;
        }


        /// <summary>
        /// The default LastActive time interval value in minutes.
        /// </summary>
        private static int ActivityIntervalMinutes => 5;


        /// <summary>
        /// Counts active users
        /// </summary>
        public async Task<int> GetActiveUsersCount()
        {
            // The window in minutes is passed directly to the activity service, and its result is
            // returned unchanged.
            return await _userActivityService.GetActiveUserAsync(ActivityIntervalMinutes);
        }
    }
}
