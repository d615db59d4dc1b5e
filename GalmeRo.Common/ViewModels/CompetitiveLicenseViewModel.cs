/*
 * Pairs a robot license entity with its license type, view status and lock flag. It also holds the
 * user and task using the license, where the task id may be null, and the license's group names.
 */
using GalmeRo.Common.Models.Entities;
using EVVIVIO.Utilities.QLicenseCore;

namespace GalmeRo.Common.ViewModels
{
    public class CompetitiveLicenseViewModel
    {
        public RobotLicense LicenseEntity { get; set; }
        public EVVIVIO.Utilities.QLicenseCore.LicenseTypes LicenseType { get; set; }
        public LicenseViewStatus LicenseStatus { get; set; }
        public bool IsLicenseLocked { get; set; }

        public string UtilizationUserId { get; set; }
        public string UtilizationUserName { get; set; }
        public int? UtilizationTaskId { get; set; }
        public string UtilizationTaskName { get; set; }
        public string[] GroupNames { get; set; }
    }
}
