/*
 * Pauses execution for a configured number of seconds. The single WaitingTime parameter is read
 * through the nested WaitParameters helper, converted to milliseconds and passed to Task.Delay
 * with the run's cancellation token. The activity produces no results.
 */
using GalmeRo.Workflows.Contracts.Extensions;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Contracts.Models.Parameters;

namespace GalmeRo.Workflows.Activities;

public sealed class WaitActivity : ActivityImplementation, IActivityImplementation
{
    ActivityBehaviors IActivityImplementation.Behavior => ActivityBehaviors.Regular;

    public override ActivityInterface ActivityInterface => new()
    {
        Parameters =
        [
            new ActivityParameter.PlainNumberParameter("WaitingTime", true, 1) { DisplayOnBlock = true }
        ],
        Results = []
    };

    public override BlockInterface BlockInterface => DefaultBlockInterface with
    {
        HasErrorPath = false,
        PortComposition = Contracts.Models.Enums.PortCompositions.Regular
    };

    public override async Task<List<ActivityResult>> HandleAsync(
        List<ActivityParameter> parameters,
        Dictionary<Guid, List<ActivityResult>> results,
        CancellationToken cancellationToken)
    {
        var input = new WaitParameters(parameters);

        // A null value skips the wait entirely instead of failing.
        if (input.WaitingTime.HasValue)
        {
            // For example, 3 seconds becomes 3000 ms and 0 completes at once. A negative value
            // makes Task.Delay throw ArgumentOutOfRangeException, and cancellation ends the wait
            // with a TaskCanceledException.
            await Task.Delay((int)TimeSpan.FromSeconds(input.WaitingTime.Value).TotalMilliseconds, cancellationToken);
        }
        
        return [];
    }

    private class WaitParameters
    {
        private readonly List<ActivityParameter> _parameters;

        public WaitParameters(List<ActivityParameter> parameters)
        {
            _parameters = parameters;
        }

        /// <summary>
        /// nameof yields "WaitingTime", matching the parameter name declared in ActivityInterface,
        /// so renaming the property changes the lookup key.
        /// </summary>
        public int? WaitingTime => _parameters
                                   .GetRequiredParameter<ActivityParameter.PlainNumberParameter>(
                                       nameof(WaitParameters.WaitingTime)).Value
                               ;
    }
}
