/*
 * Ties a single log message to the work item id it belongs to.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.Logs;


public record LogModel
{
    public long WorkItemId { get; set; }

    public LogMessageModel Message { get; set; }
}
