/*
 * Summarizes a workflow for listing: id, name, description, creation time and a status that may be
 * null.
 */
using GalmeRo.Workflows.Contracts.Models.Enums;

namespace GalmeRo.Workflows.Contracts.Models.Presentation
{
    public record WorkflowListItem
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
        public WorkflowStatuses? Status { get; set; }

        public DateTime CreatedOn { get; set; }
    }
}
