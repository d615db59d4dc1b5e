/*
 * Groups a list of log messages under one agent, given by AgentId.
 */
using Quartz.Util;


namespace GalmeRo.BusinessLogic.Abstractions.Models.Logs;


public class LogsBatchModel
{
    public long AgentId { get; set; }

    public List<LogMessageModel> LogMessages { get; set; }
}
