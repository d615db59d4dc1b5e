/*
 * Hub settings: a reconnect timeout in seconds, names of observer groups, and a disconnect job
 * delay.
 */
namespace GalmeRo.Common.Constants
{
    public static class HubConstants
    {
        public const int RECONNECTING_TIMEOUT_SECONDS = 60;

        public const string Group_WorkItemObservers = "WorkItemObservers";
        public const string Group_AgentStatusObservers = "AgentStatusObservers";
        public const string Group_HostStatusObservers = "HostStatusObservers";
        public const string Group_ExecutingBlockObservers = "ExecutingBlockObservers";
        public const string Group_SchedulersObservers = "SchedulersObservers";
        public const string Group_DataQueuesObservers = "DataQueuesObservers";
        public const string Group_WorkQueuesObservers = "WorkQueuesObservers";

        /// <summary>
        /// The name gives no unit, unlike the timeout above, which names seconds.
        /// </summary>
        public const int DisconnectJobDelay = 1;
    }
}
