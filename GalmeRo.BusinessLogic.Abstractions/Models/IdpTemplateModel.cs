/*
 * Defines a named template with an optional description, selected language ids, an optional access
 * group and the samples attached to it. Each sample points back to its template through TemplateId
 * and can hold a template string, raw image bytes and an image processing string, all optional.
 */
using System.ComponentModel.DataAnnotations;

namespace GalmeRo.BusinessLogic.Abstractions.Models
{
    public class IdpTemplateModel
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string? Description { get; set; }
        public List<int>? SelectedLanguages { get; set; }
        public List<IdpTemplateSampleViewModel>? Samples { get; set; }
        public long? AccessGroupId { get; set; }
    }

    public class IdpTemplateSampleViewModel
    {
        public int Id { get; set; }
        public int TemplateId { get; set; }

        [Display(Name = "Description")]
        public string? Description { get; set; }

        public string? TemplateString { get; set; }

        public byte[]? TemplateImage { get; set; }

        public string? ImageProcessingString { get; set; }
    }
}
