using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.Workflows.Contracts.Models;

namespace GalmeRo.Workflows.Core.Data.CustomQueries
{
    /// <summary>
    /// Модель результирующей записи проверки прав доступа при формировании журнала выполнения задач процесса.
    /// </summary>
    [Permission(PermissionEnum.WorkflowLogRead, PermissionEnum.Undefined, PermissionEnum.Undefined, PermissionEnum.Undefined)]
    public sealed class WorkflowLogCustomQueryResultItem : IEntity, IRestrictedEntity
    {
        /// <inheritdoc cref="IEntity.Id"/>
        public long Id { get; set; }

        /// <summary>
        /// Идентификатор исполняемой задачи процесса.
        /// </summary>
        public Guid ActivityId { get; set; }

        /// <summary>
        /// Название исполняемой задачи процесса.
        /// </summary>
        public string ActivityName { get; set; }

        /// <summary>
        /// Уникальный программный код исполняемой задачи процесса.
        /// </summary>
        public string UniqueName { get; set; }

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
        public string? WorkflowSchemaName { get; set; }

        /// <summary>
        /// Идентификатор пользователя, который запустил процесс.
        /// </summary>
        public string? UserId { get; set; }

        /// <summary>
        /// ФИО пользователя, который запустил процесс.
        /// </summary>
        public string? UserName { get; set; }

        /// <summary>
        /// Тип запуска процесса.
        /// </summary>
        public WorkflowStartTypes StartType { get; set; }

        /// <summary>
        /// Дата и время начала выполнения.
        /// </summary>
        public DateTime? StartTime { get; set; }

        /// <summary>
        /// Дата и время окончания выполнения.
        /// </summary>
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// Дополнительная информация.
        /// </summary>
        public string? Comment { get; set; }

        /// <summary>
        /// Статус выполнения задачи процесса.
        /// </summary>
        public WorkflowStatuses Status { get; set; }

        /// <inheritdoc cref="IRestrictedEntity.AccessGroupId"/>
        public long? AccessGroupId { get; set; }
    }
}
