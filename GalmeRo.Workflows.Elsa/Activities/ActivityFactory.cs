/*
 * Picks the concrete Elsa step for a wrapped activity, using one small creator class per kind. The
 * Behavior value chooses a Regular, Blocking, Composite, Merge or Sync step. Three activities
 * recognized by their unique name then override that choice through SpecialActivityCreator.
 */
using GalmeRo.Workflows.Core.Activities;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Elsa.Activities.Gateways;
namespace GalmeRo.Workflows.Elsa.Activities;
internal sealed class ActivityFactory
{
    /// <summary>
    /// These names must match the arms of SpecialActivityCreator; a name added only here reaches
    /// its throwing default.
    /// </summary>
    private static readonly List<string> SPECIAL_ACTIVITIES = ["GalmeRo.Workflows.Activities.StartActivity", "GalmeRo.Workflows.Activities.ConditionActivity", "GalmeRo.Workflows.Activities.CheckDateActivity"];

    public static ActivityBase CreateActivity(ActivityWrapper activityWrapper)
    {
        // Undefined throws before the special-name check, so even a listed activity needs a
        // behavior set. Any other unlisted behavior falls back to a regular step.
        IActivityCreator activityCreator = activityWrapper.Implementation.Behavior switch
        {
            ActivityBehaviors.Regular => new RegularActivityCreator(),
            ActivityBehaviors.Blocking => new BlockingActivityCreator(),
            ActivityBehaviors.Composite => new CompositeActivityCreator(),
            ActivityBehaviors.Merge => new MergeGatewayCreator(),
            ActivityBehaviors.Sync => new SyncGatewayCreator(),
            ActivityBehaviors.Undefined => throw new NotSupportedException("The activity behavior is not set."),
            _ => new RegularActivityCreator()
        };

        // This replaces the behavior-based creator, so a StartActivity declared as Blocking, for
        // example, still becomes a regular step.
        if (SPECIAL_ACTIVITIES.Contains(activityWrapper.Implementation.UniqueName))
        {
            activityCreator = new SpecialActivityCreator();
        }

        return activityCreator.CreateElsaActivity(activityWrapper);
    }

    private class RegularActivityCreator : IActivityCreator
    {
        public ActivityBase CreateElsaActivity(ActivityWrapper activityWrapper)
        {
            return new RegularActivity(activityWrapper);
        }
    }

    private class BlockingActivityCreator : IActivityCreator
    {
        public ActivityBase CreateElsaActivity(ActivityWrapper activityWrapper)
        {
            return new BlockingActivity(activityWrapper);
        }
    }

    private class CompositeActivityCreator : IActivityCreator
    {
        public ActivityBase CreateElsaActivity(ActivityWrapper activityWrapper)
        {
            return new CompositeActivity(activityWrapper);
        }
    }

    private class SpecialActivityCreator : IActivityCreator
    {
        public ActivityBase CreateElsaActivity(ActivityWrapper activityWrapper)
        {
            // StartActivity becomes a regular step that may start the workflow. ConditionActivity
            // and CheckDateActivity share the branching step that routes by its outcome result.
            ActivityBase elsaActivity = activityWrapper.Implementation.UniqueName switch
            {
                "GalmeRo.Workflows.Activities.StartActivity" => new RegularActivity(activityWrapper) { CanStartWorkflow = true },
                "GalmeRo.Workflows.Activities.ConditionActivity" => new ConditionActivity(activityWrapper),
                "GalmeRo.Workflows.Activities.CheckDateActivity" => new ConditionActivity(activityWrapper),
                _ => throw new NotSupportedException("The special activity is not supported."),
            };

            return elsaActivity;
        }
    }

    private class MergeGatewayCreator : IActivityCreator
    {
        public ActivityBase CreateElsaActivity(ActivityWrapper activityWrapper)
        {
            return new MergeGatewayActivity(activityWrapper);
        }
    }

    private class SyncGatewayCreator : IActivityCreator
    {
        public ActivityBase CreateElsaActivity(ActivityWrapper activityWrapper)
        {
            return new SyncGatewayActivity(activityWrapper);
        }
    }

    /// <summary>
    /// Each creator only forwards the wrapper to the constructor of one ActivityBase subclass.
    /// </summary>
    private interface IActivityCreator
    {
        ActivityBase CreateElsaActivity(ActivityWrapper activityWrapper);
    }
}
