using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Idp.Entities;

/// <summary>
/// An OCR language; Id is the LanguageOptions value and Description its name (seeded).
/// </summary>
public class IdpLanguageOption : IEntity
{
    [Key]
    public long Id { get; set; }

    public string Description { get; set; }
}
