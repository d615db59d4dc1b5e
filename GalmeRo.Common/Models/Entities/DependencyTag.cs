/*
 * Named tag lookup entry linked to dependencies through DependencyToTag; both constructors defer
 * entirely to DictionaryEntity.
 */
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

public class DependencyTag : DictionaryEntity, IEntity, ILookupEntityNew
{
    public List<DependencyToTag> DependenciesTags { get; set; }

    public DependencyTag() : base() { }

    public DependencyTag(string name) : base(name) { }
}
