/*
 * Builds an ActivityWrapper for an activity model within a given workflow context.
 */
using GalmeRo.Workflows.Contracts.Models;

namespace GalmeRo.Workflows.Core.Activities
{
    public interface IActivityImplemetationProvider
    {
        ActivityWrapper GetActivityImplementation(ActivityModel model, MasterWorkflowContext workflowContext);
    }
}
