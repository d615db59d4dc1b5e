namespace GalmeRo.Common.Models.Idp.BusinessLogic;

/// <summary>
/// The editable fields of an existing sample; its template and image stay as stored.
/// </summary>
public class IdpTemplateSampleModelEdit
{
    public long Id { get; set; }

    public string? Description { get; set; }

    public string? TemplateString { get; set; }

    public string? ImageProcessingString { get; set; }
}
