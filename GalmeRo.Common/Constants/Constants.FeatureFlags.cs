namespace GalmeRo.Common.Constants
{
    /// <summary>
    /// Feature flag names; nameof makes each value equal to its constant's name, so renaming a
    /// constant also renames the flag.
    /// </summary>
    public static class FeatureFlags
    {
        public const string SysAdminController = nameof(SysAdminController);
        public const string ProjectHashSum = nameof(ProjectHashSum);
        public const string QueueForms = nameof(QueueForms);
        public const string ActiveUsersMonitoring = nameof(ActiveUsersMonitoring);
        public const string OldMailClient = nameof(OldMailClient);
        public const string AgentStateChecker = nameof(AgentStateChecker);
        public const string Idp = nameof(Idp);
        public const string AuditAPI = nameof(AuditAPI);
        public const string TaskItemsLimitWithLock = nameof(TaskItemsLimitWithLock);
        public const string UserGroupToAccessGroupPermissions = nameof(UserGroupToAccessGroupPermissions);

        /// <summary>
        /// Приоритетно должен использоваться контроллер API, работающий с табличными параметрами,
        /// флаг разработан для экстренного случая
        /// При этом контроллер API из коробки синхронизируются по-другому
        /// </summary>
        public const string RpaParametersSecretApiV2Controller = nameof(RpaParametersSecretApiV2Controller);
        public const string UseNewMethodForCloningDataQueueItem = nameof(UseNewMethodForCloningDataQueueItem);

        /// <summary>
        /// Включить новый механизм, запрещающий одновременное выполнение одного агента
        /// </summary>
        public const string RejectDuplicateAgentSession = nameof(RejectDuplicateAgentSession);

        /// <summary>
        /// Не останавливать Агент после первичного закрытия сессии
        /// Ожидается опрос проверочного эндпоинта Агента на предмет
        /// закрытия сессии и запроса остановки со стороны мастера.
        /// </summary>
        public const string SkipStoppingAgentOnStartFailed = nameof(SkipStoppingAgentOnStartFailed);
    }
}
