/*
 * Pairs a maintenance mode with its soft-stop and delay parameters.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models.Settings
{
    public class MaintenanceModeJobModel
    {
        public MaintenanceModeParams MaintenanceModeParams { get; set; }
        public MaintenanceMode Mode { get; set; }
    }
}
