/*
 * Wraps a single LicFile string value as its only property.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.MasterLicenses;


public class MasterLicenseModel
{
    public string LicFile { get; set; }
}
