using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace GalmeRo.EventHandling.Abstractions.Services;

/// <summary>
/// Checks JSON data against a JSON schema given as text, and checks the schema text itself.
/// </summary>
public interface IJsonSchemaValidator
{
    /// <summary>
    /// The returned collection of strings holds the validation findings.
    /// </summary>
    Task<IReadOnlyCollection<string>> ValidateAsync(string jsonData, string schemaJson, CancellationToken cancellationToken = default);

    Task<bool> IsValidSchemaAsync(string schemaJson, CancellationToken cancellationToken = default);
}
