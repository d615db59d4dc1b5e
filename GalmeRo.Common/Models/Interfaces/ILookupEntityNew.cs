/*
 * Id and Name pair for lookups; it does not extend IEntity.
 */
namespace GalmeRo.Common.Models.Interfaces;

public interface ILookupEntityNew
{
    long Id { get; }

    string Name { get; }
}
