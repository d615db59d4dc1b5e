/*
 * Runs one HTTP request as a workflow activity and returns the response as activity results.
 * HandleAsync reads the fixed inputs (URI, body, timeout, method, content type) through the nested
 * HttpRequestParameters wrapper and builds a request config from them.
 * CollectCustomParametersAsync gathers extra name/value pairs from multisource parameters: literal
 * values, earlier activity results, workflow parameters and, when a parameter service is supplied,
 * RPA parameters. The config, URI, custom pairs and body go to the injected client in one call.
 * The response becomes three results: content, status code and serialized headers.
 */
using GalmeRo.BusinessLogic.Abstractions.Services.Bll;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Models.Http;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Workflows.Contracts.Extensions;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Core.Data.Serializers;
using GalmeRo.Workflows.Core.Exceptions;

namespace GalmeRo.Workflows.Activities;

public sealed class HttpRequestActivity : ActivityImplementation, IActivityImplementation
{
    private readonly IBasicHttpClient _httpClient;
    private readonly IRpaParameterWorkflowService _parameterService;

    public HttpRequestActivity(IBasicHttpClient httpClient, IRpaParameterWorkflowService parameterService)
    {
        _httpClient = httpClient;
        _parameterService = parameterService;
    }

    ActivityBehaviors IActivityImplementation.Behavior => ActivityBehaviors.Regular;

    /// <summary>
    /// Parameter names here must match the names HttpRequestParameters looks up, and the result
    /// names must match those HandleAsync returns; renaming one side alone breaks the lookup.
    /// </summary>
    public override ActivityInterface ActivityInterface => new ActivityInterface
    {
        Parameters =
        [
            new ActivityParameter.PlainTextParameter("RequestUri", IsRequired: true)
            {
                DisplayOnBlock = true,
                DisplayNameAsIs = false
            },
            new ActivityParameter.MultilineTextParameter("RequestBody", IsRequired: false)
            {
                DisplayNameAsIs = false
            },
            new ActivityParameter.PlainNumberParameter("RequestTimeout", IsRequired: false)
            {
                DisplayNameAsIs = false,
                Min = 0
            },
            new ActivityParameter.SelectorParameter<SelectorData.HttpRequestMethodData>("Method", IsRequired: true, SourceType: ParameterSourceTypes.HttpRequestMethod, AllowClear: false)
            {
                DisplayOnBlock = true,
                DisplayNameAsIs = false
            },
            new ActivityParameter.SelectorParameter<SelectorData.HttpRequestContentTypeData>("ContentType", IsRequired: true, SourceType: ParameterSourceTypes.HttpRequestContentType, AllowClear: false)
            {
                DisplayNameAsIs = false
            }
        ],
        Results =
        [
            new ActivityResult("Content", ActivityDataTypes.Text),
            new ActivityResult("StatusCode", ActivityDataTypes.Number),
            new ActivityResult("Headers", ActivityDataTypes.Text)
        ]
    };

    /// <summary>
    /// Built with a `with` expression from DefaultBlockInterface, so every default setting not
    /// overridden here is kept.
    /// </summary>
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
        // The wrapper reads nothing yet; each property searches the list when accessed. The
        // timeout, content type and method are read at the config below, and RequestUri only when
        // the request is sent, after custom parameters are collected.
        var input = new HttpRequestParameters(parameters);

        var requestConfig = new HttpRequestConfig
        {
            RequestTimeout = input.RequestTimeout,
            ContentType = input.ContentType,
            Method = input.Method
        };

        var customParameters = await CollectCustomParametersAsync(parameters, results, _parameterService);

        var response = await _httpClient.SendRequestAsync(
            requestConfig,
            input.RequestUri,
            customParameters,
            input.RequestBody,
            cancellationToken);

        // Same order and names as Results in ActivityInterface. StatusCode is declared as Number
        // but is stored as the text from ToString.
        return
        [
            new ActivityResult("Content", ActivityDataTypes.Text, response.Content),
            new ActivityResult("StatusCode", ActivityDataTypes.Number, response.StatusCode.ToString()),
            new ActivityResult("Headers", ActivityDataTypes.Text, ActivityResultSerializer.Serialize(response.Headers))
        ];
    }

    #region Helpers

    /// <summary>
    /// Keeps only MultisourceParameter entries and splits them by SourceType into name-keyed
    /// dictionaries. A name repeated within one source type makes ToDictionary throw. A
    /// workflow-parameter value that is not a Guid maps to null and is dropped at the end.
    /// </summary>
    private async Task<Dictionary<string, string>> CollectCustomParametersAsync(
        List<ActivityParameter> parameters,
        Dictionary<Guid, List<ActivityResult>> activitiesResults,
        IRpaParameterWorkflowService? parameterService = null)
    {
        var collectedParameters = new Dictionary<string, string>();

        var multisourceParameters = parameters
            .Where(x => x is ActivityParameter.MultisourceParameter)
            .Cast<ActivityParameter.MultisourceParameter>()
            .ToList();

        var valueParameters = multisourceParameters
            .Where(x => x.SourceType == ParameterSourceTypes.Value)
            .ToDictionary(k => k.Name, v => v.Value);

        var referencedParameters = multisourceParameters
            .Where(x => x.SourceType == ParameterSourceTypes.ActivityResult)
            .ToDictionary(k => k.Name, v => activitiesResults.GetResultValue(v.ActivityResult));

        var workflowParameters = multisourceParameters
            .Where(x => x.SourceType == ParameterSourceTypes.WorkflowParameter)
            .ToDictionary(k => k.Name, v => Guid.TryParse(v.Value, out var parameterId)
                ? WorkflowContext.Parameters.GetParameter(parameterId)
                : null);

        // When no service is passed, RpaParameter sources are skipped entirely. HandleAsync always
        // passes the injected field.
        if (parameterService != null)
        {
            // long.Parse throws on a non-numeric value, so one bad RPA id aborts the whole
            // activity.
            var rpaParameterIds = multisourceParameters
                .Where(x => x.SourceType == ParameterSourceTypes.RpaParameter)
                .ToDictionary(k => k.Name, v => long.Parse(v.Value));

            foreach (var rpaParameterId in rpaParameterIds)
            {
                // Each lookup is awaited in turn, so there is one service call per RPA parameter.
                var value = await parameterService.GetValueById(rpaParameterId.Value, null);
                collectedParameters.Add(rpaParameterId.Key, value);
            }
        }

        // Union compares whole key/value pairs. For example, "X"="1" from a literal and "X"="1"
        // from an activity result collapse to one entry. But "X"="1" and "X"="2" both survive, and
        // ToDictionary then throws on the duplicate key. Null values are removed before the final
        // dictionary is built.
        return collectedParameters
            .Union(valueParameters)
            .Union(referencedParameters)
            .Union(workflowParameters)
            .Where(x => x.Value != null)
            .ToDictionary(keySelector => keySelector.Key, s => s.Value);
    }

    /// <summary>
    /// Holds the caller's list without copying it. Properties are not cached, so repeated reads
    /// search the list again.
    /// </summary>
    private class HttpRequestParameters
    {
        private readonly List<ActivityParameter> _parameters;

        public HttpRequestParameters(List<ActivityParameter> parameters)
        {
            _parameters = parameters;
        }

        /// <summary>
        /// A parameter whose Value is null throws ActivityExecutionException instead of sending a
        /// request with no address.
        /// </summary>
        public string RequestUri =>
            _parameters.GetRequiredParameter<ActivityParameter.PlainTextParameter>("RequestUri").Value
            ?? throw new ActivityExecutionException("RequestUri is null or empty");

        public string? RequestBody =>
            _parameters.GetParameter<ActivityParameter.MultilineTextParameter>("RequestBody")?.Value;

        /// <summary>
        /// Yields 0 when the parameter is absent or its value is null.
        /// </summary>
        public int RequestTimeout =>
            _parameters.GetParameter<ActivityParameter.PlainNumberParameter>("RequestTimeout")?.Value ?? 0;

        /// <summary>
        /// The selector's content type is converted to the core enum the HTTP client config uses.
        /// The same pattern applies to Method below.
        /// </summary>
        public HttpRequestContentType ContentType =>
            _parameters.GetRequiredParameter<ActivityParameter.SelectorParameter<SelectorData.HttpRequestContentTypeData>>("ContentType").Value.ContentType.ToCoreHttpRequestContentType();

        public HttpRequestMethod Method =>
            _parameters.GetRequiredParameter<ActivityParameter.SelectorParameter<SelectorData.HttpRequestMethodData>>("Method").Value.RequestMethod.ToCoreHttpRequestMethod();
    }

    #endregion
}
