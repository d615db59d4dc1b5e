using System.Collections.Generic;

namespace GalmeRo.IDP.Core.SerializationTypes;

/// <summary>
/// The answer of the AI service to a text with parameters.
/// </summary>
public class IdpAiResponse
{
    public List<IdpAiResult> IdpAiResult { get; set; } = new();
}
