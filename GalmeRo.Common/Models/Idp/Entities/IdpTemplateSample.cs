using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Idp.Entities;

/// <summary>
/// A sample page of a template: TemplateString is the template structure (JSON), TemplateImage
/// the sample image and ImageProcessingString the image processing options (JSON).
/// </summary>
public class IdpTemplateSample : IEntity
{
    [Key]
    public long Id { get; set; }

    public long TemplateId { get; set; }
    public IdpTemplate Template { get; set; }

    public string? Description { get; set; }

    public string? TemplateString { get; set; }

    public byte[]? TemplateImage { get; set; }

    public string? ImageProcessingString { get; set; }
}
