/*
 * Composite format strings for lock names. The {0} slot takes an identifier, so
 * string.Format(AgentLock, 42) gives "AgentId:42".
 */
namespace GalmeRo.Common.Constants;

public static class MasterLockNames
{
    public const string DATA_QUEUE_LOCKER = "DataQueue{0}";
    public const string DATA_QUEUE_DISTRIBUTOR_LOCKER = "DataQueueDistributor{0}";
    public static readonly string AgentLock = "AgentId:{0}";
    public static readonly string AgentConnectionLock = "ConnectionAgentId:{0}";
    public static readonly string WorkItemLock = "WorkItemId:{0}";
}
