/*
 * Picks named entries out of a dictionary produced by an earlier activity and returns them as
 * separate text results. The source is a serialized value reached through the required
 * TargetActivity selector. The keys are the values of all plain-text parameters, with duplicates
 * removed. Each key must exist in the dictionary, or execution stops with an
 * ActivityExecutionException. The chosen entries are also returned, serialized again, as one
 * "Dictionary" result.
 */
using GalmeRo.Workflows.Contracts.Extensions;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Contracts.Models.Enums;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using static GalmeRo.Workflows.Contracts.Models.Parameters.SelectorData;
using GalmeRo.Workflows.Contracts.Models.Presentation;
using GalmeRo.Workflows.Core.Data.Serializers;
using GalmeRo.Workflows.Core.Exceptions;

namespace GalmeRo.Workflows.Activities;

public sealed class ParseDictionaryActivity : ActivityImplementation, IActivityImplementation
{
    ActivityBehaviors IActivityImplementation.Behavior => ActivityBehaviors.Regular;

    /// <summary>
    /// Only the selector is declared here. The key names arrive as extra plain-text parameters,
    /// which ParseDictionaryParameters collects.
    /// </summary>
    public override ActivityInterface ActivityInterface => new()
    {
        Parameters =
        [
            new ActivityParameter.SelectorParameter<ActivityResultParameterData>("TargetActivity", IsRequired: true, 
                ParameterSourceTypes.ActivityResult, false)
        {
                DisplayNameAsIs = false
        }
        ],
        Results = []
    };

    public override BlockInterface BlockInterface => new ()
    {
        Ports =
        [
            new(allignment: ActivityPortAlignment.Top,
                outcome: PortOutcomes.InTop),
            new(allignment: ActivityPortAlignment.Left,
                outcome: PortOutcomes.Failed),
            new(allignment: ActivityPortAlignment.Bottom,
                outcome: PortOutcomes.InBottom),
            new(allignment: ActivityPortAlignment.Right,
                outcome: PortOutcomes.Out)
        ],
        HasErrorPath = true,
        PortComposition = PortCompositions.Regular
    };

    public override async Task<List<ActivityResult>> HandleAsync(List<ActivityParameter> parameters, Dictionary<Guid, List<ActivityResult>> results, CancellationToken cancellationToken)
    {
        var activityParameters = new ParseDictionaryParameters(parameters);
        // A null or empty stored value means there is nothing to parse, so execution stops before
        // deserialization.
        var value = results.GetResultValue(activityParameters.TargetActivityResult);
        if (string.IsNullOrEmpty(value))
            throw new ActivityExecutionException("The dictionary could not be found");

        var dictionary = ActivityResultSerializer.DeserializeDictionary(value);
        var keyValues = new Dictionary<string, string>();
        // With no keys given, keyValues stays empty and the only result is "Dictionary" holding a
        // serialized empty dictionary.
        if (activityParameters.DictionaryKeys.Count > 0)
        {
            keyValues = new Dictionary<string, string>(activityParameters.DictionaryKeys.Count);
            
            foreach (var key in activityParameters.DictionaryKeys)
            {
                // A missing key aborts the whole activity instead of being skipped, so no partial
                // results are returned.
                if (dictionary.TryGetValue(key, out var valueKey))
                {
                    // The value is cast to string, so a non-string entry throws
                    // InvalidCastException. TryAdd never meets a duplicate because the keys were
                    // already made distinct.
                    keyValues.TryAdd(key, (string)valueKey);
                }
                else
                {
                    throw new ActivityExecutionException($"The key {key} is not found");
                }
            }
        }

        var activityResults = new List<ActivityResult>();
        // Example: a source of {"a":"1","b":"2"} with only key a gives the Text result a=1, then
        // "Dictionary" holding the serialized {"a":"1"}.
        foreach (var item in keyValues)
        {
            activityResults.Add(new ActivityResult(item.Key, ActivityDataTypes.Text, item.Value));
        }

        activityResults.Add(new ActivityResult("Dictionary", ActivityDataTypes.Text, ActivityResultSerializer.Serialize(keyValues)));
        // No asynchronous work happens; the list is wrapped in an already-completed task.
        return await Task.FromResult(activityResults);
    }

    private class ParseDictionaryParameters
    {
        private readonly List<string> _dictionaryKeys;
        private readonly ActivityResultParameter _targetActivityResult;

        public ParseDictionaryParameters(List<ActivityParameter> parameters)
        {
            // Every plain-text parameter is treated as a key, kept in first-seen order after
            // Distinct.
            _dictionaryKeys = parameters
                .Where(x => x is ActivityParameter.PlainTextParameter)
                .Cast<ActivityParameter.PlainTextParameter>()
                .Select(x => x.Value).Distinct().ToList();

            // A selector whose Result is null throws here, at construction, before any dictionary
            // lookup.
            _targetActivityResult =
                parameters.GetRequiredParameter<ActivityParameter.SelectorParameter<ActivityResultParameterData>>("TargetActivity").Value.Result ?? throw new ActivityExecutionException("TargetActivity is null or empty");
        }

        public List<string> DictionaryKeys => _dictionaryKeys;

        public ActivityResultParameter TargetActivityResult => _targetActivityResult;
    }
}
