/*
 * Checks JSON text against a JSON schema with NJsonSchema and reports problems as messages rather
 * than exceptions. Blank inputs, schema parse failures and any other thrown exception each become
 * a single-message list, while a conforming document gives an empty collection. A schema counts as
 * valid only if its text parses.
 */
using NJsonSchema;
using NJsonSchema.Validation;
using GalmeRo.EventHandling.Abstractions.Services;

namespace GalmeRo.EventHandling.Services;

public class JsonSchemaValidator : IJsonSchemaValidator
{
    public async Task<IReadOnlyCollection<string>> ValidateAsync(string jsonData, string? schemaJson, CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(jsonData))
            return new List<string> { "JSON data is empty" };
            
        if (string.IsNullOrWhiteSpace(schemaJson))
            return new List<string> { "JSON schema is empty" };
            
        try
        {
            var schema = await JsonSchema.FromJsonAsync(schemaJson, cancellationToken);
            // Ordinal comparison makes property-name matching case-sensitive.
            var settings = new JsonSchemaValidatorSettings
            {
                PropertyStringComparer = StringComparer.Ordinal
            };
            
            var errors = schema.Validate(jsonData, settings);
            
            if (errors == null || errors.Count == 0)
                return Array.Empty<string>();
                
            return errors.Select(e => $"{e.Path}: {e.Kind} - {e.ToString()}").ToList();
        }
        catch (Exception ex)
        {
            // Cancellation is also caught here and returned as a message.
            return new List<string> { $"Schema validation error: {ex.Message}" };
        }
    }

    public async Task<bool> IsValidSchemaAsync(string schemaJson, CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(schemaJson))
            return false;
            
        try
        {
            _ = await JsonSchema.FromJsonAsync(schemaJson, cancellationToken);
            return true;
        }
        catch
        {
            // Any failure, including cancellation, reports the schema as invalid.
            return false;
        }
    }
}
