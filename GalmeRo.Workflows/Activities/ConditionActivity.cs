/*
 * Routes a workflow to its Then or Else port by evaluating every comparison parameter against
 * earlier activity results and requiring all of them to hold. HandleAsync collects one boolean per
 * condition through CalculateConditionResult, combines them with a logical AND, and emits the
 * chosen port name as a single text outcome result. The greater-than and less-than operators
 * require both sides to parse as integers, while the other operators compare the raw strings.
 */
using GalmeRo.Workflows.Contracts.Extensions;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Contracts.Models.Enums;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Contracts.Models.Presentation;
using GalmeRo.Workflows.Core.Activities;
using GalmeRo.Workflows.Core.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GalmeRo.Workflows.Activities
{
    public sealed class ConditionActivity : ActivityImplementation, IActivityImplementation
    {
        ActivityBehaviors IActivityImplementation.Behavior => ActivityBehaviors.Regular;

        /// <summary>
        /// Declares no parameters or results. The conditions that HandleAsync reads are the
        /// supplied parameters whose ValueSourceType is Comparison.
        /// </summary>
        public override ActivityInterface ActivityInterface => new ActivityInterface
        {
            Parameters = [],
            Results = [],
        };

        /// <summary>
        /// Then sits on the right port and Else on the left, matching the outcome string that
        /// HandleAsync emits. No error path is offered.
        /// </summary>
        public override BlockInterface BlockInterface => new()
        {
            Ports =
            [
                new(ActivityPortAlignment.Bottom, PortOutcomes.InBottom),
                new(ActivityPortAlignment.Top, PortOutcomes.InTop),
                new(ActivityPortAlignment.Left, PortOutcomes.Else),
                new(ActivityPortAlignment.Right, PortOutcomes.Then),
            ],
            HasErrorPath = false,
            PortComposition = PortCompositions.Conditional
        };

        public override async Task<List<ActivityResult>?> HandleAsync(List<ActivityParameter> parameters, Dictionary<Guid, List<ActivityResult>> results, CancellationToken cancellationToken)
        {
            List<bool> checks = [];

            // Every parameter with the Comparison source type must be a ConditionParameter;
            // otherwise the Cast throws InvalidCastException.
            foreach (var conditionParameter in parameters.Where(x => x.ValueSourceType == ParameterSourceTypes.Comparison).Cast<ActivityParameter.ConditionParameter>().ToList())
            {
                var sourceValue = results.GetResultValue(conditionParameter.ActivityResult);
                var comparisonValue = conditionParameter.ComparisonValue;

                checks.Add(CalculateConditionResult(conditionParameter.Operator, sourceValue, comparisonValue));
            }

            // An empty list counts as satisfied, so a block with no comparisons takes Then. For
            // checks [true, false] the result is false and Else is taken.
            var isConditionSatisfied = checks.Count == 0 || checks.TrueForAll(a => a == true);

            return await Task.FromResult(new List<ActivityResult>()
            {
                new(Constants.Outcomes.OUTCOME, ActivityDataTypes.Text, (isConditionSatisfied ? PortOutcomes.Then : PortOutcomes.Else).ToString())
            });
        }

        private static bool CalculateConditionResult(ComparisonOperators compareOperator, string sourceValue, string comparisonValue)
        {
            // Both sides are parsed up front, but Equal and NotEqual ignore the parsed numbers and
            // compare the strings ordinally, so "10" Equal "010" is false.
            var isIntSource = int.TryParse(sourceValue, out var intSourceValue);
            var isIntComparison = int.TryParse(comparisonValue, out var intComparisonValue);

            if (!isIntSource || !isIntComparison)
            {
                // MoreThan and LessThan throw unless both values are integers, for example "abc"
                // MoreThan "5". For "10" MoreThan "9" the integer comparison gives true, where a
                // string comparison would not.
                if (compareOperator == ComparisonOperators.MoreThan || compareOperator == ComparisonOperators.LessThan)
                    throw new ActivityExecutionException(
                        "ConditionParameters_ThanRelationsMustHaveIntValues"
                    );
            }

            // When either value is null or empty, all four substring operators return false,
            // including NotContain; for example, "" NotContain "x" yields false.
            var bothStrings = !string.IsNullOrEmpty(sourceValue) && !string.IsNullOrEmpty(comparisonValue);

            // The default arm throws for any operator value not listed above.
            return compareOperator switch
            {
                ComparisonOperators.Equal => sourceValue == comparisonValue,
                ComparisonOperators.NotEqual => sourceValue != comparisonValue,
                ComparisonOperators.MoreThan => intSourceValue > intComparisonValue,
                ComparisonOperators.LessThan => intSourceValue < intComparisonValue,
                ComparisonOperators.Contains => bothStrings && sourceValue.Contains(comparisonValue),
                ComparisonOperators.NotContain => bothStrings && !sourceValue.Contains(comparisonValue),
                ComparisonOperators.StartsWith => bothStrings && sourceValue.StartsWith(comparisonValue),
                ComparisonOperators.EndsWith => bothStrings && sourceValue.EndsWith(comparisonValue),
                _ => throw new ArgumentOutOfRangeException(nameof(compareOperator))
            };
        }
    }
}
