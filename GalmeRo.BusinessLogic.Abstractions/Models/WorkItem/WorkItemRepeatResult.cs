/*
 * Reports, as a single flag, whether a work item will run again.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.WorkItem;

public record WorkItemRepeatResult(bool WillBeRepeated);
