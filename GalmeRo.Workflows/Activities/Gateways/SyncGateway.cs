/*
 * Describes a sync gateway block with the same shape as the merge gateway: no parameters or
 * results, incoming ports on the left, bottom and top, one outgoing port on the right, and no
 * error path. Only its Sync behavior value differs, and the handler returns an empty result list
 * immediately.
 */
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Contracts.Models.Presentation;

namespace GalmeRo.Workflows.Activities.Gateways;

public sealed class SyncGateway : ActivityImplementation, IActivityImplementation
{
    ActivityBehaviors IActivityImplementation.Behavior => ActivityBehaviors.Sync;

    public override ActivityInterface ActivityInterface => new()
    {
        Parameters = [],
        Results = []
    };

    public override BlockInterface BlockInterface => new()
    {
        Ports =
        [
            new ActivityPort(ActivityPortAlignment.Left, PortOutcomes.InLeft),
            new ActivityPort(ActivityPortAlignment.Right, PortOutcomes.Out),
            new ActivityPort(ActivityPortAlignment.Bottom, PortOutcomes.InBottom),
            new ActivityPort(ActivityPortAlignment.Top, PortOutcomes.InTop),
        ],
        HasErrorPath = false,
        PortComposition = Contracts.Models.Enums.PortCompositions.Regular
    };

    /// <summary>
    /// Returns an already completed task, so awaiting it never yields and the handler has no side
    /// effects.
    /// </summary>
    public override Task<List<ActivityResult>> HandleAsync(
        List<ActivityParameter> parameters,
        Dictionary<Guid, List<ActivityResult>> results,
        CancellationToken cancellationToken)
    {
        return Task.FromResult<List<ActivityResult>>([]);
    }
}
