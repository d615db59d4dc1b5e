/*
 * Bundles an Agent entity with its description, connection and reconnection flags, version and
 * host details, and the names and ids of its groups.
 */
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Common.ViewModels
{
    public class AgentViewModel
    {
        public Agent Agent { get; set; }
        public string Description { get; set; }
        public bool IsConnect { get; set; }
        public bool IsReconnecting { get; set; }
        public string AgentInformation { get; set; }
        public string AgentVersion { get; set; }
        public string HostName { get; set; }
        public bool IsHostConnect { get; set; }
        public string[] GroupNames { get; set; }
        public long[] GroupIds { get; set; }
    }
}
