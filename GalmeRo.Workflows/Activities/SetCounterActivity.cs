/*
 * Overwrites the stored value of a counter activity's result with a configured number. The handler
 * looks up the counter's result list by the selected activity id in the results dictionary and
 * changes its first entry in place. Any later reader of that dictionary therefore sees the new
 * value. The activity adds no results of its own.
 */
using GalmeRo.Workflows.Contracts.Extensions;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using static GalmeRo.Workflows.Contracts.Models.Parameters.SelectorData;
using GalmeRo.Workflows.Core.Exceptions;

namespace GalmeRo.Workflows.Activities;

public sealed class SetCounterActivity : ActivityImplementation, IActivityImplementation
{
    ActivityBehaviors IActivityImplementation.Behavior => ActivityBehaviors.Regular;

    public override ActivityInterface ActivityInterface => new()
    {
        Parameters =
        [
            new ActivityParameter.SelectorParameter<GuidData>("CounterActivityId", true,
                ParameterSourceTypes.CounterActivity, false) { DisplayOnBlock = true },
            new ActivityParameter.PlainNumberParameter("CounterValue", true, 0) { DisplayOnBlock = true }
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
        var input = new SetCounterParameters(parameters);

        // If the counter has no entry yet, or its list is empty, nothing changes and no error is
        // raised.
        if (results.TryGetValue(input.CounterActivityId, out var counterResult))
        {
            var result = counterResult.FirstOrDefault();

            if (result is not null)
            {
                // Stored as text: a CounterValue of 5 becomes "5", replacing whatever the first
                // result held before.
                result.Value = input.CounterValue.ToString();
            }
        }
        
        return await Task.FromResult<List<ActivityResult>>([]);
    }

    private class SetCounterParameters
    {
        private readonly List<ActivityParameter> _parameters;

        public SetCounterParameters(List<ActivityParameter> parameters)
        {
            _parameters = parameters;
        }

        /// <summary>
        /// nameof yields "CounterActivityId", which must match the parameter name declared in
        /// ActivityInterface; each read of these properties searches the parameter list again.
        /// </summary>
        public Guid CounterActivityId =>
            _parameters.GetRequiredParameter<ActivityParameter.SelectorParameter<GuidData>>(
                    nameof(SetCounterParameters.CounterActivityId))
                .Value!.Value;

        /// <summary>
        /// A null number throws ActivityExecutionException when this property is read.
        /// </summary>
        public int CounterValue => _parameters
            .GetRequiredParameter<ActivityParameter.PlainNumberParameter>(nameof(SetCounterParameters.CounterValue))
            .Value ?? throw new ActivityExecutionException("CounterValue is null or empty");
    }
}
