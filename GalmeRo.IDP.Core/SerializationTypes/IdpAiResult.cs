namespace GalmeRo.IDP.Core.SerializationTypes;

/// <summary>
/// One value extracted by the AI service.
/// </summary>
public class IdpAiResult
{
    public string Value { get; set; }

    public string Result { get; set; }
}
