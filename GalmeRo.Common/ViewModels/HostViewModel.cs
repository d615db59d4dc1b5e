using GalmeRo.Common.Models.Entities;

using System.Collections.Generic;

namespace GalmeRo.Common.ViewModels
{
    /// <summary>
    /// Groups a host entity with its connection state, its agents and the groups it belongs to.
    /// </summary>
    public class HostViewModel
    {
        /// <summary>
        /// Хост
        /// </summary>
        public Host Host { get; set; }

        /// <summary>
        /// Подключен/Отключен
        /// </summary>
        public bool IsConnect { get; set; }

        /// <summary>
        /// Количество подключённых агентов
        /// </summary>
        public int ConnectedAgentsCount { get; set; }

        public string HostInformation { get; set; }

        public string HostVersion { get; set; }

        /// <summary>
        /// Агенты, приписанные к хосту
        /// </summary>
        public List<Agent> Agents { get; set; }

        /// <summary>
        /// Идентификаторы доступных этому хосту агентов
        /// </summary>
        public long[] AgentIds { get; set; }

        /// <summary>
        /// Группы, в которых он состоит
        /// </summary>
        public string[] GroupNames { get; set; }

        /// <summary>
        /// Group identifiers that sit beside GroupNames.
        /// </summary>
        public long[] GroupIds { get; set; }
    }
}
