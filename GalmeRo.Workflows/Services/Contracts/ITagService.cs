/*
 * Replaces tags in text with activity results and workflow parameter values, or with friendly
 * parameter names.
 */
using GalmeRo.Workflows.Contracts.Models.Parameters;


namespace GalmeRo.Workflows.Services.Contracts;

public interface ITagService
{
    public Task<string> ReplaceTagsInTextAsync(
        string parameterizedText,
        Dictionary<Guid, List<ActivityResult>> currentActivityResults,
        List<ActivityParameter> workflowParameters,
        bool removeTags = false);

    string ReplaceTagsWithFriendlyParameterName(string parameterizedText);
}
