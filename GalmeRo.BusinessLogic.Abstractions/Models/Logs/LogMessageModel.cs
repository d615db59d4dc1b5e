/*
 * Holds one log entry: its date, a level from GalmeRo.Common.Models, and the message text.
 */
using GalmeRo.Common.Models;


namespace GalmeRo.BusinessLogic.Abstractions.Models.Logs;


public class LogMessageModel
{
    public DateTime Date { get; set; }

    public LogLevel Level { get; set; }

    public string Message { get; set; }
}
