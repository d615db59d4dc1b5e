namespace GalmeRo.IDP.Core.SerializationTypes;

/// <summary>
/// Binds an anchor (SourceBlockId) to a field or table (TargetBlockId).
/// </summary>
public class IdpAnchorConnection
{
    public string SourceBlockId { get; set; }

    public string TargetBlockId { get; set; }
}
