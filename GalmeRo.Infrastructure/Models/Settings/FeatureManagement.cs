/*
 * Holds feature switches as independent bool properties with no logic of their own. Each flag is
 * false until it is set, so a switch that is never set leaves its feature off. Nothing in this
 * class reads the flags or ties one to another; the class only carries the values.
 */
namespace GalmeRo.Infrastructure.Models.Settings
{
    public class FeatureManagement
    {
        public bool SysAdminController { get; set; }
        public bool ProjectHashSum { get; set; }
        public bool QueueForms { get; set; }
        public bool ActiveUsersMonitoring { get; set; }
        public bool OldMailClient { get; set; }
        public bool AgentStateChecker { get; set; }
        public bool Idp { get; set; }
        public bool AuditAPI { get; set; }
        public bool TaskItemsLimitWithLock { get; set; }
        public bool IdpImageProcessing { get; set; }
        public bool UserGroupToAccessGroupPermissions { get; set; }
        public bool IsDetailedAuditEnabled { get; set; }
        public bool WorkflowCustomActivity { get; set; }
        public bool RpaParametersSecretApiV2Controller { get; set; }
        public bool EventSubscriptions { get; set; }
        public bool UseNewMethodForCloningDataQueueItem { get; set; }
        /// <summary>
        /// Флаг для отказа от повторного коннекта робота с одинаковыми Id.
        /// </summary>
        public bool RejectDuplicateAgentSession { get; set; }

        public bool AgentMonitoring { get; set; }
        public bool SkipStoppingAgentOnStartFailed { get; set; }
    }

}
