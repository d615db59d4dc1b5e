namespace GalmeRo.Common.Models.Idp.BusinessLogic;

/// <summary>
/// A new sample for the template TemplateId.
/// </summary>
public class IdpTemplateSampleModelCreate
{
    public long TemplateId { get; set; }

    public string? Description { get; set; }

    public string? TemplateString { get; set; }

    public byte[]? TemplateImage { get; set; }

    public string? ImageProcessingString { get; set; }
}
