/*
 * Decides from a MaintenanceMode value whether maintenance or emergency mode counts as on.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.Extensions;

public static class MaintenanceModeExtensions
{
    public static bool IsMaintenanceModeActivated(this MaintenanceMode mode)
    {
        // The processing state already counts as active. MaintenanceAndEmergencyMode makes both
        // this method and IsEmergencyModeActivated return true.
        if (mode == MaintenanceMode.MaintenanceModeProcessing ||
            mode == MaintenanceMode.MaintenanceMode ||
            mode == MaintenanceMode.MaintenanceAndEmergencyMode)
            return true;

        return false;
    }

    public static bool IsEmergencyModeActivated(this MaintenanceMode mode)
    {
        if (mode == MaintenanceMode.EmergencyModeProcessing ||
            mode == MaintenanceMode.EmergencyMode ||
            mode == MaintenanceMode.MaintenanceAndEmergencyMode)
            return true;

        return false;
    }
}
