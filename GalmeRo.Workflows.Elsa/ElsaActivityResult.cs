/*
 * Carries the outcome of one activity run, either success with its result list or failure with a
 * message, and is built only through the two factory methods.
 */
using System.Collections.Generic;
using System.Linq;
using GalmeRo.Workflows.Core.Activities;
using GalmeRo.Workflows.Contracts.Models.Parameters;

namespace GalmeRo.Workflows.Elsa;

public class ElsaActivityResult
{
    public List<ActivityResult> Value { get; init; } = new List<ActivityResult>();

    public string ActivityId { get; init; }

    public string ErrorMessage { get; init; }

    public bool IsSuccess { get; init; }

    /// <summary>
    /// Drops every result whose Name equals Constants.Outcomes.OUTCOME, ignoring case under the
    /// current culture, so the outcome entry itself never appears in Value; a null list or a null
    /// Name throws.
    /// </summary>
    public static ElsaActivityResult Success(string activityId, List<ActivityResult> value) =>
        new ElsaActivityResult
        {
            IsSuccess = true,
            ActivityId = activityId,
            Value = value.Where(x => !x.Name.Equals(Constants.Outcomes.OUTCOME,StringComparison.CurrentCultureIgnoreCase)).ToList()
        };

    /// <summary>
    /// Value keeps its empty-list default here, so it is never null on an error result.
    /// </summary>
    public static ElsaActivityResult Error(string activityId, string message) =>
        new ElsaActivityResult
        {
            IsSuccess = false,
            ActivityId = activityId,
            ErrorMessage = message
        };
}
