/*
 * Holds a license utilization entity alongside display values for its license UID, task name, user
 * name and start time.
 */
using System;

using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Common.ViewModels
{
    public class LicenseUtilizationViewModel
    {
        public LicenseUtilization LicenseUtilization { get; set; }

        public string LicenseUID { get; set; }

        public string TaskName { get; set; }

        public string UserName { get; set; }

        public DateTime? UtilizeStartTime { get; set; }
    }
}
