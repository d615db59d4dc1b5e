/*
 * Named author lookup entry linked to dependency versions; the name constructor passes the name to
 * DictionaryEntity and then sets Name again.
 */
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

public class DependencyAuthor : DictionaryEntity, IEntity, ILookupEntityNew
{
    public List<DependencyVersionToAuthor>? DependencyVersionsAuthors { get; set; }
    
    public DependencyAuthor() { }
    public DependencyAuthor(string name) : base(name)
    {
        Name = name;
    }
}
