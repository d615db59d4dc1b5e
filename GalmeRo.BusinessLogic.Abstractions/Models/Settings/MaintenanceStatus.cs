/*
 * Maintenance snapshot with the current mode, the task, agent and process counts, an optional
 * hard-stop time, a soft-task flag and the emergency stop delay. The counts are plain ints, and
 * nothing enforces that the in-work or connected numbers stay within their totals.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models.Settings
{
    public class MaintenanceStatus
    {
        public MaintenanceMode Mode { get; set; }

        public int TaskCount { get; set; }

        public int TaskInWorkCount { get; set; }

        public int AgentsCount { get; set; }

        public int ConnectedAgentsCount { get; set; }

        public int ProcessesCount { get; set; }

        public int ProcessesInWorkCount { get; set; }

        public DateTime? MaintenanceModeHardStopTime { get; set; }

        public bool StopSoftTask { get; set; }
        public int EmergencyStopDelay { get; set; }
    }
}
