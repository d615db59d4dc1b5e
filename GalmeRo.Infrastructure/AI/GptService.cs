/*
 * Sends a prompt and its parameters to the AI server named in the IDP configuration, then turns
 * the JSON reply into an IdpAiResponse. A success body is deserialized case-insensitively. A
 * non-success status yields an empty response, and any exception yields a response holding one
 * error result, so callers get an object rather than an exception.
 */
using Microsoft.Extensions.Logging;
using GalmeRo.IDP.Core.Models.Configuration;
using GalmeRo.IDP.Core.SerializationTypes;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;


namespace GalmeRo.Infrastructure.AI;

public class GptService : IGptService
{
    private readonly ILogger<GptService> _logger;
    private readonly IdpConfiguration _idpConfiguration;
    public GptService(ILogger<GptService> logger, IdpConfiguration idpConfiguration)
    {
        _logger = logger;
        _idpConfiguration = idpConfiguration;
    }

    public async Task<IdpAiResponse> GetChatRequestAsync(string promt, Dictionary<string,string> parameters)
    {
        try
        {
            using (HttpClient client = new HttpClient())
            {
                var request = new TextRequest { Promt =  promt,  Parameters = parameters };
                // The endpoint path is appended as plain text to the configured Gpt base address,
                // and the body is the TextRequest serialized as JSON.
                HttpResponseMessage response = await client.PostAsJsonAsync(_idpConfiguration.Gpt + $"/api/v1/Ner/TextWithNER", request);
             
                if (response.IsSuccessStatusCode)
                {
                    var responseString = await response.Content.ReadAsStringAsync();
                    // Case-insensitive matching lets camelCase names sent by the server fill the
                    // PascalCase properties.
                    var serilizationOptions = new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                    return JsonSerializer.Deserialize<IdpAiResponse>(responseString, serilizationOptions);
                }
                else
                {
                    _logger.LogWarning("Not result from AI server");
                    return new IdpAiResponse();
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "ChatRequest from AI error");

            // Callers can tell a thrown failure from a refused request: a failure carries one
            // result whose Value is "Error", while a refusal gives an empty response.
            return new IdpAiResponse()
            {
                 IdpAiResult =  new List<IdpAiResult>()
                 {
                   new IdpAiResult() { Value = "Error", Result = "ChatRequest from AI error" }
                 }
            };
        }
    }
    
}

public class TextRequest
{
    public string Promt { get; set; }
    public Dictionary<string, string> Parameters { get; set; }
}
