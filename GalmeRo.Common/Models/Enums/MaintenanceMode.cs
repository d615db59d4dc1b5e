/*
 * Maintenance and emergency mode states, written as binary literals.
 */
namespace GalmeRo.Common.Models.Enums;

public enum MaintenanceMode
{
    Normal = 0b_0000_0000,

    EmergencyModeProcessing = 0b_0000_0001,
    EmergencyMode = 0b_0000_0010,

    /// <summary>
    /// In decimal these are 3, 4 and 5.
    /// </summary>
    MaintenanceModeProcessing = 0b_0000_0011,
    MaintenanceMode = 0b_0000_0100,
    MaintenanceAndEmergencyMode = 0b_0000_0101
}
