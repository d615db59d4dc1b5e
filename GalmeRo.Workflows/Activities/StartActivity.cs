/*
 * Defines a block whose only port is an outgoing one at the top, so it has no incoming port and no
 * error path. It keeps the inherited ActivityInterface, and its handler does no work and returns
 * an empty result list.
 */
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Contracts.Models.Presentation;

namespace GalmeRo.Workflows.Activities;

public sealed class StartActivity : ActivityImplementation, IActivityImplementation
{
    ActivityBehaviors IActivityImplementation.Behavior => ActivityBehaviors.Regular;

    public override BlockInterface BlockInterface => new()
    {
        Ports =
        [
            new ActivityPort(ActivityPortAlignment.Top, PortOutcomes.Out)
        ],
        HasErrorPath = false,
        PortComposition = Contracts.Models.Enums.PortCompositions.Regular
    };

    public override async Task<List<ActivityResult>> HandleAsync(
        List<ActivityParameter> parameters,
        Dictionary<Guid, List<ActivityResult>> results,
        CancellationToken cancellationToken)
        => await Task.FromResult<List<ActivityResult>>([]);
}
