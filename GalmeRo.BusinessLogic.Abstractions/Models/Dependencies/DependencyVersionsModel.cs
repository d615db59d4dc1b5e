/*
 * Holds a list of dependency version entries.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.Dependencies;

public record DependencyVersionsModel
{
    public List<DependencyVersionModel> Versions { get; set; }
}
