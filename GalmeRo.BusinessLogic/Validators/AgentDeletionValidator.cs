/*
 * Allows an agent to be deleted only when its State is AgentState.None and it has no
 * CurrentWorkItemId, with each rule carrying its own message.
 */
using GalmeRo.BusinessLogic.Abstractions.Validators;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Validators
{
    public class AgentDeletionValidator : BaseValidator<Agent>
    {
        public AgentDeletionValidator()
        {
            AddRule(a => a.State == AgentState.None, "Invalid agent state");
            AddRule(a => !a.CurrentWorkItemId.HasValue, "Cannot delete agent because it has assigned work item");
        }
    }
}
