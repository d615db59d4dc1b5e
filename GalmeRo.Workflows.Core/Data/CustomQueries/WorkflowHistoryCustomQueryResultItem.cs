using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.Workflows.Contracts.Models;

namespace GalmeRo.Workflows.Core.Data.CustomQueries
{
    /// <summary>
    /// Модель результирующей записи проверки прав доступа при формировании истории запуска процесса.
    /// </summary>
    [Permission(PermissionEnum.WorkflowHistoryRead, PermissionEnum.Undefined, PermissionEnum.Undefined, PermissionEnum.Undefined)]
    public sealed class WorkflowHistoryCustomQueryResultItem : IEntity, IRestrictedEntity
    {
        /// <inheritdoc cref="IEntity.Id"/>
        public long Id { get; set; }

        /// <summary>
        /// Идентификатор схемы выполнения мастер-процесса (процесса).
        /// </summary>
        public long WorkflowSchemaId { get; set; }

        /// <summary>
        /// Идентификатор экземпляра выполнения процесса.
        /// </summary>
        public Guid WorkflowInstanceId { get; set; }

        /// <summary>
        /// Название схемы выполнения мастер-процесса (процесса).
        /// </summary>
        public string WorkflowSchemaName { get; set; }

        /// <summary>
        /// Признак того, что схема выполнения мастер-процесса (процесса) была удалена.
        /// </summary>
        public bool IsWorkflowSchemaDeleted { get; set; }

        /// <summary>
        /// Тип запуска процесса.
        /// </summary>
        public WorkflowStartTypes StartType { get; set; }

        /// <summary>
        /// Статус выполнения.
        /// </summary>
        public WorkflowStatuses Status { get; set; }

        /// <summary>
        /// Дата и время начала выполнения.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Дата и время окончания выполнения.
        /// </summary>
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// Дополнительная информация.
        /// </summary>
        public string Comment { get; set; }

        /// <inheritdoc cref="IRestrictedEntity.AccessGroupId"/>
        public long? AccessGroupId { get; set; }
    }
}
