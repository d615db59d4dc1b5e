using GalmeRo.IDP.Core.SerializationTypes.Table;
using System.Collections.Generic;

namespace GalmeRo.IDP.Core.SerializationTypes;

/// <summary>
/// The result of applying a template to a document: its fields, its tables and the page image.
/// </summary>
public class IdpTemplateResult
{
    public List<IdpTextElement> TextElements { get; set; }

    public List<IdpTableElement> TableElements { get; set; }

    public string ResultImageBase64Data { get; set; }

    public int ResultImageWidth { get; set; }

    public int ResultImageHeight { get; set; }
}
