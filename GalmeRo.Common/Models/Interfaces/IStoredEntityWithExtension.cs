/*
 * Stored entity that also exposes its file extension and extended name.
 */
namespace GalmeRo.Common.Models.Interfaces;

public interface IStoredEntityWithExtension : IStoredEntity
{
    string FileExtension { get; }
    string NameWithExtension { get; }
}
