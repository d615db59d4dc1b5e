/*
 * Carries a license's existence flag, validity dates, status, type and identifiers for display,
 * plus a message given as a type and text pair.
 */
using EVVIVIO.Utilities.QLicenseCore;

using System;

namespace GalmeRo.Common.ViewModels
{
    public class LicenseViewModel
    {
        public (string Type, string Text) Message { get; set; }
        public bool LicenseExists { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? StopDate { get; set; }
        public LicenseStatus Status { get; set; }
        public EVVIVIO.Utilities.QLicenseCore.LicenseTypes LicenseType { get; set; }
        public string LicenseUID { get; set; }
        public string MasterUID { get; set; }
    }
}
