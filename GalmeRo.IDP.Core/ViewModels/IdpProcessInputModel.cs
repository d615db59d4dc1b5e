namespace GalmeRo.IDP.Core.ViewModels;

/// <summary>
/// The editable fields of a recognition process; Id is 0 for a new one.
/// </summary>
public class IdpProcessInputModel
{
    public long Id { get; set; }

    public string Name { get; set; }

    public long TemplateId { get; set; }
}
