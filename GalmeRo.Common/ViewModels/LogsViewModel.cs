/*
 * Holds one log entry together with the id, name and deleted flag of its task, project and agent,
 * and the id of the related task history record.
 */
using GalmeRo.Common.Models;

using System;

namespace GalmeRo.Common.ViewModels
{
    /// <summary>
    /// Модель для списка логов
    /// </summary>
    public class LogsViewModel
    {
        public int Id { get; set; }
        public DateTime Time { get; set; }

        /// <summary>
        /// Level uses the LogLevel type from GalmeRo.Common.Models, not one from a logging library.
        /// </summary>
        public LogLevel Level { get; set; }

        public string Message { get; set; }
        public int TaskID { get; set; }

        /// <summary>
        /// Название задачи
        /// </summary>
        public string TaskName { get; set; }

        /// <summary>
        /// Paired with TaskName, this flag lets a view tell a deleted task apart from an existing
        /// one.
        /// </summary>
        public bool IsTaskDeleted { get; set; }
        public int ProjectID { get; set; }

        /// <summary>
        /// Название проекта
        /// </summary>
        public string ProjectName { get; set; }

        public bool IsProjectDeleted { get; set; }
        public int AgentID { get; set; }

        /// <summary>
        /// Название агента
        /// </summary>
        public string AgentName { get; set; }

        public bool IsAgentDeleted { get; set; }
        public int TaskHistoryID { get; set; }
    }
}
