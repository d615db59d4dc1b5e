/*
 * Bundles what is sent for a task run: agent credentials, the task's parameter list, screen size,
 * logging mode and task id.
 */
using System.Collections.Generic;
using GalmeRo.Common.Enums;
using GalmeRo.Workflows.Contracts.Models.Enums;

namespace GalmeRo.Common.SerializationTypes
{
    public class ParamsForSend
    {
        /// <summary>
        /// Both credentials start as empty strings rather than null, while TaskParameters has no
        /// initializer and stays null until assigned.
        /// </summary>
        public string AgentLogin { get; set; } = "";
        public string AgentPassword { get; set; } = "";
        public List<ComplexTaskParameters> TaskParameters { get; set; }
        public int ScreenWidth { get; set; }
        public int ScreenHeight { get; set; }
        
        [System.Obsolete("Данное свойство больше не используется и необходимо только для обратной совместимости с агентами версии ниже чем 3.1.0")]
        public bool IsDetailedLog { get; set; }

        public StatusLog LoggingMode { get; set; }
        public long TaskId { get; set; } = 0;
    }
}
