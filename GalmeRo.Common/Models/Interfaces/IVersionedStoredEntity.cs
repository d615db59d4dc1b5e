/*
 * Stored entity with a base name and version; NotMapped keeps DownloadFileName out of the database
 * mapping.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace GalmeRo.Common.Models.Interfaces;

public interface IVersionedStoredEntity : IStoredEntity
{
    string BaseEntityName { get; }

    string Version { get; }

    [NotMapped]
    string DownloadFileName { get; }
}
