using GalmeRo.Common.Enums;
using GalmeRo.IDP.Core.SerializationTypes.Table;
using System.Collections.Generic;

namespace GalmeRo.IDP.Core.SerializationTypes;

/// <summary>
/// The template of a sample (stored as JSON in IdpTemplateSample.TemplateString), sized for a
/// document of DocumentWidth by DocumentHeight pixels.
/// </summary>
public class IdpTemplateStructure
{
    public float DocumentWidth { get; set; }

    public float DocumentHeight { get; set; }

    public LanguageOptions? LanguageOptions { get; set; }

    public List<IdpSemanticElement> SemanticElements { get; set; } = new();

    public List<IdpAnchorElement> AnchorElements { get; set; } = new();

    public List<IdpAnchorConnection> AnchorConnections { get; set; } = new();

    public List<IdpTablePropsElement> TableElements { get; set; } = new();
}
