using GalmeRo.Workflows.Contracts.Models;

namespace GalmeRo.Contracts.Responses.V2.Workflows
{
    /// <summary>
    /// A record with settable properties, so value equality compares all five members at the time
    /// of comparison.
    /// </summary>
    public sealed record WorkflowDetailsResponse
    {
        /// <summary>
        /// Id workflow.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Nazwa Workflow.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Opis.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Id grupy dostępu.
        /// </summary>
        public long? AccessGroupId { get; set; }

        /// <summary>
        /// Status workflow.
        /// </summary>
        public WorkflowStatuses? LastStatus { get; set; }
    }
}
