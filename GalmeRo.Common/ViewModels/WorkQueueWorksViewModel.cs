/*
 * Pairs a work queue's id and name with an IndexViewModel of its work items.
 */
namespace GalmeRo.Common.ViewModels;

public class WorkQueueWorksViewModel
{
    public long WorkQueueId { get; set; }

    public string WorkQueueName { get; set; }
    
    public IndexViewModel<WorkViewModel> WorkItems { get; set; }
}
