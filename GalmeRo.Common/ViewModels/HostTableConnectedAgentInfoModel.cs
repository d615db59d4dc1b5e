/*
 * Carries the id, name and version of one connected agent.
 */
namespace GalmeRo.Common.ViewModels
{
    public class HostTableConnectedAgentInfoModel
    {
        public int AgentId;
        public string AgentName;
        public string AgentVersion;
    }
}
