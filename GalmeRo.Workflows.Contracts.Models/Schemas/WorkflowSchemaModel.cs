/*
 * Create and update inputs for a workflow schema share name, description, optional activity
 * sequence, access group and last status; only the update form carries the schema Id.
 */
namespace GalmeRo.Workflows.Contracts.Models.Schemas
{
    public record WorkflowSchemaModel
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public ActivitySequenceModel? ActivitySequence { get; set; }
        public long? AccessGroupId { get; set; }
        public WorkflowStatuses LastStatus { get; set; }
    }

    public sealed record WorkflowSchemaModelCreate : WorkflowSchemaModel { }

    public sealed record WorkflowSchemaModelUpdate : WorkflowSchemaModel
    {
        public long Id { get; set; }
    }

}
