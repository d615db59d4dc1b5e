/*
 * Counts how many times this activity has run by reading its own previous Count result from the
 * results dictionary, keyed by its Id, and emitting that value plus one as a number result.
 */
using GalmeRo.Workflows.Contracts.Extensions;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Contracts.Models.Enums;
using GalmeRo.Workflows.Contracts.Models.Parameters;

namespace GalmeRo.Workflows.Activities;

public sealed class CounterActivity : ActivityImplementation, IActivityImplementation
{
    ActivityBehaviors IActivityImplementation.Behavior => ActivityBehaviors.Regular;

    public override ActivityInterface ActivityInterface => new()
    {
        Parameters = [],
        Results =
        [
            new("Count", ActivityDataTypes.Number)
        ]
    };

    public override BlockInterface BlockInterface => DefaultBlockInterface with { HasErrorPath = false, PortComposition = PortCompositions.Regular };

    public override async Task<List<ActivityResult>?> HandleAsync(List<ActivityParameter> parameters, Dictionary<Guid, List<ActivityResult>> results,
        CancellationToken cancellationToken)
    {
        // With no earlier entry for this Id the count starts at zero, so the first run emits 1. A
        // stored Count of 4 yields 5.
        var currentValue = 0;

        if (results.TryGetValue(Id, out var countResults))
            currentValue = countResults.GetParameterValue<int>("Count");

        currentValue += 1;

        return await Task.FromResult(new List<ActivityResult>()
        {
            new("Count", ActivityDataTypes.Number, currentValue.ToString())
        });
    }
}
