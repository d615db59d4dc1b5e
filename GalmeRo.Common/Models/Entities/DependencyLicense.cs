/*
 * Named license lookup entry for dependency versions; its only constructor passes the name to the
 * base and then sets Name.
 */
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

public class DependencyLicense : DictionaryEntity, IEntity, ILookupEntityNew
{
    public List<DependencyVersion> DependencyVersions { get; set; }

    public DependencyLicense(string name) : base(name)
    {
        Name = name;
    }
}
