/*
 * Section names for areas such as agents, tasks, queues, hubs and logs; most equal their constant
 * names.
 */
namespace GalmeRo.Common.Constants
{
    public static class Section
    {
        /// <summary>
        /// nameof yields the identifier text, so Admin is "Admin", and renaming a constant changes
        /// the value it stores.
        /// </summary>
        public const string Admin = nameof(Admin);
        public const string Agents = nameof(Agents);
        public const string AgentHub = nameof(AgentHub);
        public const string Audit = nameof(Audit);
        public const string Data = nameof(Data);
        public const string FilterSet = nameof(FilterSet);
        /// <summary>
        /// Groups is the one value not taken from its own name: it equals
        /// AuthenticationCustomTypes.AGENT_GROUPS, so its text is AccessGroupId, and changing that
        /// constant changes this section too.
        /// </summary>
        public const string Groups = AuthenticationCustomTypes.AGENT_GROUPS;
        public const string Hosts = nameof(Hosts);
        public const string LicenseUtilization = nameof(LicenseUtilization);
        public const string Logs = nameof(Logs);
        public const string ProcessHistories = nameof(ProcessHistories);
        public const string ProcessLogs = nameof(ProcessLogs);
        public const string Projects = nameof(Projects);
        public const string ProjectVersions = nameof(ProjectVersions);
        public const string DataQueues = nameof(DataQueues);
        public const string DataQueueItems = nameof(DataQueueItems);
        public const string RobotLicenses = nameof(RobotLicenses);
        public const string Roles = nameof(Roles);
        public const string Schedulers = nameof(Schedulers);
        public const string ScheduleTypes = nameof(ScheduleTypes);
        public const string TaskHistories = nameof(TaskHistories);
        public const string TaskHistoryLogs = nameof(TaskHistoryLogs);
        public const string TaskQueues = nameof(TaskQueues);
        public const string TaskQueuesItems = nameof(TaskQueuesItems);
        public const string Tasks = nameof(Tasks);
        public const string ProjectTemplates = nameof(ProjectTemplates);
        public const string HostHub = nameof(HostHub);
        public const string RunnerHub = nameof(RunnerHub);
        public const string StudioHub = nameof(StudioHub);
        public const string QueueItemAttachmentFileHub = nameof(QueueItemAttachmentFileHub);
    }
}
