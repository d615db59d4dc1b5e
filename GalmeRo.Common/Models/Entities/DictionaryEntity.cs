using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// Base of the name-only dictionaries (dependency authors, licenses, tags). Derived types need a
/// public constructor taking the name, which DictionaryService calls through Activator.
/// </summary>
public abstract class DictionaryEntity : IEntity, ILookupEntityNew
{
    protected DictionaryEntity()
    {
    }

    protected DictionaryEntity(string name)
    {
        Name = name;
    }

    [Key]
    public long Id { get; set; }

    public string Name { get; set; }
}
