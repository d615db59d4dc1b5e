/*
 * Builds a work result for a work definition from an optional JSON message, taking only the script
 * parameters from the JSON, while the id and status always come from the caller. Malformed JSON is
 * logged and the error is not rethrown, so a result is still returned.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Workflows.Contracts.Models;

namespace GalmeRo.Workflows.Services.Handlers
{
    internal sealed class WorkResultsParser
    {
        /// <summary>
        /// One instance is shared across calls, and case-insensitive matching lets both
        /// scriptParameters and ScriptParameters bind.
        /// </summary>
        private static readonly JsonSerializerOptions DeserializerOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
        };

        private readonly ILogger<WorkResultsParser> _logger;
        public WorkResultsParser(ILogger<WorkResultsParser> logger)
        {
            _logger = logger;
        }

        public WorkResultModel ParseResults(long workDefinitionId, string workResultMessage, WorkStatus status)
        {
            var resultModel = new WorkResultModel();

            if (!string.IsNullOrWhiteSpace(workResultMessage))
            {
                try
                {
                    WorkResultModel resultModelTemporary = JsonSerializer.Deserialize<WorkResultModel>(workResultMessage, DeserializerOptions);

                    // The JSON literal null deserializes to a null model, which gives an empty
                    // parameter collection instead.
                    resultModel.ScriptParameters = resultModelTemporary == null ? new() : resultModelTemporary.ScriptParameters;
                }
                catch (Exception errorDeserializer)
                {
                    _logger.LogError(errorDeserializer, "Could not deserialize work results {ResultsString}", workResultMessage);
                }
            }

            // These are set after parsing, so they are never taken from the message.
            resultModel.WorkDefinitionId = workDefinitionId;
            resultModel.Status = status;

            return resultModel;
        }
    }
}
