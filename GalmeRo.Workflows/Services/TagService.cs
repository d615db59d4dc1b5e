/*
 * Resolves parameter mentions embedded in rich text. RetrieveParameters finds each mention span,
 * reads its data-source-type, data-id and data-value attributes, and parses them into a
 * ReferenceParameter keyed by the span's full markup. ReplaceTagsInTextAsync replaces each key
 * with a value from the parameter service, from earlier activity results or from workflow
 * parameters. ReplaceTagsWithFriendlyParameterName replaces each key with its property name
 * instead. Both can strip paragraph markup through RemoveTextFormattingTags.
 */
using System.Net;
using System.Text.RegularExpressions;
using GalmeRo.BusinessLogic.Abstractions.Services.Bll;
using GalmeRo.Workflows.Contracts.Extensions;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Services.Contracts;

namespace GalmeRo.Workflows.Services;

public sealed class TagService : ITagService
{
    private readonly IRpaParameterWorkflowService _parameterService;
    public TagService(IRpaParameterWorkflowService parameterService)
    {
        _parameterService = parameterService;
    }

    /// <summary>
    /// Each distinct mention is resolved in turn, and the text is rewritten after each one. With
    /// removeTags set, the final text is also HTML-decoded and flattened to one trimmed line.
    /// </summary>
    public async Task<string> ReplaceTagsInTextAsync(string parameterizedText, Dictionary<Guid, List<ActivityResult>> currentActivityResults, List<ActivityParameter> workflowParameters, bool removeTags = false)
    {
        var referencedParameters = RetrieveParameters(parameterizedText);

        foreach (var referenceParameter in referencedParameters)
        {
            var referenceParameterValue = referenceParameter.Value;

            string? value = null;

            // a) Datový parametr
            if (referenceParameter.Value.SourceType == ReferencedParameterSourceTypes.Data && referenceParameterValue.RpaParameterId != null)
            {
                // Data mentions are looked up by their integer id; the second argument is passed
                // as null.
                value = await _parameterService.GetValueById(referenceParameterValue.RpaParameterId.Value, null);
            }
            // b) Parametr z předchozího kroku
            else if(referenceParameter.Value.SourceType == ReferencedParameterSourceTypes.ActivityResult)
            {
                // An activity-result mention is resolved only when it has both an activity id and
                // a non-empty property name; otherwise it stays unresolved.
                if (referenceParameterValue.ActivityId.HasValue && !string.IsNullOrEmpty(referenceParameterValue.PropertyName))
                {
                    value = GetValueFromActivityResult(referenceParameterValue.ActivityId.Value, referenceParameterValue.PropertyName, currentActivityResults);
                }
            }
            else if (referenceParameter.Value.SourceType == ReferencedParameterSourceTypes.WorkflowParameter)
            {
                if (referenceParameterValue.WorkflowParameterId.HasValue)
                {
                    value = workflowParameters.GetWorkflowParameter(referenceParameterValue.WorkflowParameterId.Value);
                }
            }

            // A mention whose value stays null, including UserInput or Undefined mentions, is left
            // in the text as its original span markup.
            if (value != null)
            {
                // Replace swaps every occurrence of the container. Because the dictionary holds
                // each distinct container once, repeated identical mentions need only one lookup.
                parameterizedText = parameterizedText.Replace(referenceParameter.Key, value);
            }
        }

        // On the removeTags path, null or empty text comes back as string.Empty.
        return removeTags ? RemoveTextFormattingTags(parameterizedText) ?? string.Empty : parameterizedText;
    }

    public string ReplaceTagsWithFriendlyParameterName(string parameterizedText)
    {
        if (string.IsNullOrEmpty(parameterizedText))
        {
            return parameterizedText;
        }
        
        var referencedParameters = RetrieveParameters(parameterizedText);

        foreach (var referenceParameter in referencedParameters)
        {
            var propertyName = referenceParameter.Value.PropertyName;
            // For WorkflowParameter or unparsed mentions PropertyName is null, and string.Replace
            // with a null new value deletes the mention from the text.
            parameterizedText = parameterizedText.Replace(referenceParameter.Key, propertyName);
        }

        return RemoveTextFormattingTags(parameterizedText);
    }

    public static string? RemoveTextFormattingTags(string? input)
    {
        if (string.IsNullOrEmpty(input))
        {
            return input;
        }
        
        // Decoding runs before stripping, so encoded paragraph tags are removed as well. For
        // example, "<p>a&amp;b</p>\n" decodes to "<p>a&b</p>\n", loses the tags to become "a&b\n",
        // and ends as "a&b".
        return WebUtility.HtmlDecode(input).Replace("<p>", string.Empty).Replace("</p>", string.Empty).Replace('\n', ' ').Trim();
    }

    /// <summary>
    /// Null or empty text yields an empty dictionary.
    /// </summary>
    public static Dictionary<string, ReferenceParameter> RetrieveParameters(string parameterizedText)
    {
        var referencedParameterIds = new Dictionary<string, ReferenceParameter>();

        if (!string.IsNullOrEmpty(parameterizedText))
        {
            var containers = RetrieveParameterContainers(parameterizedText);

            foreach (var container in containers)
            {
                // TryAdd keeps the first parse of a container and ignores identical later ones.
                referencedParameterIds.TryAdd(container, RetrieveParametersFromContainer(container));
            }
        }

        return referencedParameterIds;
    }

    private static List<string> RetrieveParameterContainers(string parameterizedText)
    {
        // Matches lazily from an opening span with class mention up to the first "</span></span>",
        // so a mention is expected to close with two nested span tags.
        var containerRegex = new Regex("<span\\sclass=\"mention\"*(.+?)\\s*<\\/span><\\/span>");
        return containerRegex.Matches(parameterizedText).Select(x => x.Value).ToList();
    }

    private static ReferenceParameter RetrieveParametersFromContainer(string container)
    {
        var dataIdRegex = new Regex("data-id=\\\"([^\\\"]*)\\\"");
        // Groups[^1] is the last group, which is the quoted attribute value. The value is null
        // when the attribute is missing, and only the first occurrence counts.
        string? dataId = dataIdRegex.Matches(container).FirstOrDefault()?.Groups[^1].Value;

        var dataSourceTypeRegex = new Regex("data-source-type=\\\"([^\\\"]*)\\\"");
        string? dataSourceType = dataSourceTypeRegex.Matches(container).FirstOrDefault()?.Groups[^1].Value;

        var dataValueRegex = new Regex("data-value=\\\"([^\\\"]*)\\\"");
        string? dataValue = dataValueRegex.Matches(container).FirstOrDefault()?.Groups[^1].Value;

        return new ReferenceParameter(dataSourceType, dataId, dataValue);
    }
    
    private static string? GetValueFromActivityResult(Guid activityId, string propertyName, Dictionary<Guid, List<ActivityResult>> currentActivityResults)
    {
        // Property names are compared case-insensitively under the current culture. The first
        // match wins, and null is returned when the activity has no results or no result has that
        // name.
        return currentActivityResults.TryGetValue(activityId, out var results) ? results.Find(x => x.Name.Equals(propertyName, StringComparison.CurrentCultureIgnoreCase))?.Value : null;
    }

    /// <summary>
    /// Holds one parsed mention. The constructor sets SourceType and at most one kind of id, so
    /// callers check the id matching the source type before using it.
    /// </summary>
    public class ReferenceParameter
    {
        public ReferenceParameter(string? sourceType, string? dataId, string? propertyName)
        {
            // A missing or non-numeric source type leaves the type Undefined. A numeric one that
            // fits none of the cases below, e.g. UserInput, or Data with a non-integer id, keeps its
            // type with no id, so the mention is left unresolved.
            if (!string.IsNullOrEmpty(sourceType) && int.TryParse(sourceType, out var sourceTypeValue))
            {
                SourceType = (ReferencedParameterSourceTypes)sourceTypeValue;
                if (SourceType == ReferencedParameterSourceTypes.ActivityResult && Guid.TryParse(dataId, out var activityId) && propertyName is {Length: > 0})
                {
                    ActivityId = activityId;
                    var propertySplitList = propertyName.Split(".", StringSplitOptions.RemoveEmptyEntries);
                    // Only the last dot-separated segment is kept as the result name, so
                    // "Step.Output.Value" becomes "Value" and "Output" stays "Output".
                    PropertyName = propertySplitList.Length > 1 ? propertySplitList[^1] : propertySplitList[0];
                    return;
                }

                if (SourceType == ReferencedParameterSourceTypes.Data && int.TryParse(dataId, out var id))
                {
                    // The parsed int is stored in a long?, and only Data mentions keep the
                    // data-value text as PropertyName.
                    RpaParameterId = id;
                    PropertyName = propertyName;
                    return;
                }

                if (SourceType == ReferencedParameterSourceTypes.WorkflowParameter && Guid.TryParse(dataId, out var workflowParameterId))
                {
                    WorkflowParameterId = workflowParameterId;
                    return;
                }
            }
        }

        public ReferencedParameterSourceTypes SourceType { get; set; } = ReferencedParameterSourceTypes.Undefined;
        
        public long? RpaParameterId { get; set; }
        
        public Guid? ActivityId { get; set; }
        
        public string? PropertyName { get; set; }
        
        public Guid? WorkflowParameterId { get; set; }
    }

    /// <summary>
    /// The numbers match the data-source-type attribute values, which are cast directly from int.
    /// </summary>
    public enum ReferencedParameterSourceTypes
    {
        Undefined = 0,
        UserInput = 1,
        Data = 2,
        ActivityResult = 3,
        WorkflowParameter = 4
    }
}
