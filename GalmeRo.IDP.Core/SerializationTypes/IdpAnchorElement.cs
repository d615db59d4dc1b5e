namespace GalmeRo.IDP.Core.SerializationTypes;

/// <summary>
/// A fixed text of the document found by RegularExpression; its shift moves the connected fields.
/// </summary>
public class IdpAnchorElement : CanvasElement
{
    public string RegularExpression { get; set; }
}
