namespace GalmeRo.Common.Models;

/// <summary>
/// Level of a work item log message; WorkItemLogsService parses it from the name a robot sends.
/// </summary>
public enum LogLevel
{
    Information,
    Error
}
