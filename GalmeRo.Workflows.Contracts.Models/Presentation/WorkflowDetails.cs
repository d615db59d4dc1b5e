/*
 * Carries one workflow's id, name, description and activity sequence, with the access group and
 * last status nullable when absent.
 */
namespace GalmeRo.Workflows.Contracts.Models.Presentation
{
    public record WorkflowDetails
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public ActivitySequenceModel ActivitySequence { get; set; }
        public long? AccessGroupId { get; set; }
        public WorkflowStatuses? LastStatus { get; set; }
    }
}
