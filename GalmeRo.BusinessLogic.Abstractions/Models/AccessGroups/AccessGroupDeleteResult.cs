namespace GalmeRo.BusinessLogic.Abstractions.Models.AccessGroups;

/// <summary>
/// Lists every entity that still references the access group, so a caller can refuse deletion and
/// show what blocks it. Each list holds (Id, Name) pairs or, for user and agent groups, names only.
/// </summary>
public sealed record AccessGroupDeleteResult
    {
        /// <summary>
        /// Identifier of the access group being checked for deletion.
        /// </summary>
        public long AccessGroupId { get; set; }
        /// <summary>
        /// True when any list has at least one entry. A new dependency list must also be added to
        /// this check, or deletion will not be blocked by it. All lists start empty, so a fresh
        /// instance reports no dependencies.
        /// </summary>
        public bool HasAnyDependencies =>
            UserGroups.Count > 0 ||
            AgentGroups.Count > 0 ||
            Agents.Count > 0 ||
            Hosts.Count > 0 ||
            this.RpaProjects.Count > 0 ||
            this.RpaProjectTemplates.Count > 0 ||
            this.WorkDefinitions.Count > 0 ||
            this.WorkQueues.Count > 0 ||
            WorkflowSchemas.Count > 0 ||
            this.Schedulers.Count > 0 ||
            ScheduleDefinitions.Count > 0 ||
            this.RpaParameters.Count > 0 ||
            this.DataQueues.Count > 0 ||
            IdpTemplates.Count > 0 ||
            this.RobotLicenses.Count > 0 ;

        /// <summary>
        /// Ссылки на группы пользователей
        /// </summary>
        public List<string> UserGroups { get; set; } = [];
        /// <summary>
        /// Ссылки на группы роботов
        /// </summary>
        public List<string> AgentGroups { get; set; } = [];
        /// <summary>
        /// Ссылки на роботов (Id RpaAgent, Name RpaAgent)
        /// </summary>
        public List<KeyValuePair<long, string>> Agents { get; set; } = [];
        /// <summary>
        /// Ссылки на хосты
        /// </summary>
        public List<KeyValuePair<long, string>> Hosts { get; set; } = [];
        /// <summary>
        /// Ссылки на RPA процессы
        /// </summary>
        public List<KeyValuePair<long, string>> RpaProjects { get; set; } = [];
        /// <summary>
        /// Ссылки на шаблоны RPA процессов
        /// </summary>
        public List<KeyValuePair<long, string>> RpaProjectTemplates { get; set; } = [];
        /// <summary>
        /// Ссылки на все определения снимков WorkDefinitions
        /// </summary>
        public List<KeyValuePair<long, string>> WorkDefinitions { get; set; } = [];
        /// <summary>
        /// Ссылки на очереди работ (WorkQueues)
        /// </summary>
        public List<KeyValuePair<long, string>> WorkQueues { get; set; } = [];
        /// <summary>
        /// Ссылки на все определения снимков WorkflowSchemas
        /// </summary>
        public List<KeyValuePair<long, string>> WorkflowSchemas { get; set; } = [];
        /// <summary>
        /// Ссылки на все запущенные процессы (Schedulers)
        /// </summary>
        public List<KeyValuePair<long, string>> Schedulers { get; set; } = [];
        /// <summary>
        /// Ссылки на все определения расписаний (ScheduleDefinitions)
        /// </summary>
        public List<KeyValuePair<long, string>> ScheduleDefinitions { get; set; } = [];
        /// <summary>
        /// RpaParameters — потомок RpaProject, который ссылается на AccessGroup напрямую
        /// </summary>
        public List<KeyValuePair<long, string>> RpaParameters { get; set; } = [];
        /// <summary>
        /// DataQueues — потомок IdpTemplate и RpaProject, который ссылается на AccessGroup напрямую
        /// </summary>
        public List<KeyValuePair<long, string>> DataQueues { get; set; } = [];
        /// <summary>
        /// Ссылки на все созданные шаблоны IDP (IdpTemplate)
        /// </summary>
        public List<KeyValuePair<long, string>> IdpTemplates { get; set; } = [];
        /// <summary>
        /// Лицензии роботов
        /// </summary>
        public List<KeyValuePair<long, string>> RobotLicenses { get; set; } = [];
        
    }
