using System.Collections.Generic;

namespace GalmeRo.IDP.Core.SerializationTypes;

/// <summary>
/// A field of the template whose text is read; with Parameters the text goes to the AI service.
/// </summary>
public class IdpSemanticElement : CanvasElement
{
    public Dictionary<string, string> Parameters { get; set; } = new();
}
