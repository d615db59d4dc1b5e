using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

using System;
using System.Collections.Generic;

namespace GalmeRo.Common.ViewModels
{
    /// <summary>
    /// Модель для отображения списка задач
    /// </summary>
    public class TaskElementViewModel
    {
        /// <summary>
        /// Задача
        /// </summary>
        public WorkDefinition WorkDefinition { get; set; }

        /// <summary>
        /// Description shown in the task list.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Агенты, доступные для выполнения или незавершённые
        /// </summary>
        public List<Agent> Agents { get; set; }

        /// <summary>
        /// Наименования агентов, доступных для выполнения или незавершённых
        /// </summary>
        public List<string> AgentNames { get; set; }

        /// <summary>
        /// Agent identifiers sit beside AgentNames.
        /// </summary>
        public List<int> AgentIds { get; set; }

        /// <summary>
        /// Соответствие агента и статуса подключения
        /// </summary>
        public Dictionary<int, bool> AgentConnectionStatuses { get; set; }

        /// <summary>
        /// Null when WorkDefinition is null; WorkQueue below works the same way.
        /// </summary>
        public RpaProject Project => WorkDefinition?.Project;

        public WorkQueue WorkQueue => WorkDefinition?.WorkQueue;

        /// <summary>
        /// Идентификатор фактической попытки выполнения задачи
        /// </summary>
        public int? ActualTaskHistoryId { get; set; }

        /// <summary>
        /// Наименование очереди запуска
        /// </summary>
        public string TaskQueueName { get; set; }

        /// <summary>
        /// Наименование агента, выполнившего фактическую попытку запуска
        /// </summary>
        public string ActualAgentName { get; set; }

        /// <summary>
        /// Статус выполнения задачи
        /// </summary>
        public WorkStatus WorkStatus { get; set; }

        /// <summary>
        /// Статус выполнения задачи
        /// </summary>
        public string StatusName => WorkStatus.ToString();

        /// <summary>
        /// Время проверки статуса
        /// </summary>
        public DateTime? StatusTime { get; set; }

        /// <summary>
        /// Идентификатор группы
        /// </summary>
        public int? GroupId { get; set; }

        /// <summary>
        /// Наименование группы
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// Project version the task is run with, as text.
        /// </summary>
        public string UsedProjectVersion { get; set; }

        /// <summary>
        /// Element counts of the task queue, processing and new.
        /// </summary>
        public int ProcessingElementsInTaskQueueCount { get; set; }

        public int NewElementsInTaskQueueCount { get; set; }

        /// <summary>
        /// Whether a soft stop is active for the task.
        /// </summary>
        public bool IsSoftStopActive { get; set; }
    }
}
