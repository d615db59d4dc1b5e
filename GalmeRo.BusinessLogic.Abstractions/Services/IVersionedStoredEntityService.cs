/*
 * Reads versions of an IVersionedStoredEntity tied to a base entity. A version is found by base id
 * and optional version string, or fetched by version id or file Guid, and its file can be opened
 * as a stream.
 */
using GalmeRo.Common.Identity;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IVersionedStoredEntityService<Tb, T>
        where Tb : class
        where T : class, IVersionedStoredEntity
    {
        Task<T?> FindVersionAsync(long baseEntityId, string? version = null);

        Task<T?> GetVersionAsync(long versionId, IMasterUser? customUser = null);

        Task<T?> GetVersionAsync(Guid fileId);

        /// <summary>
        /// Opens a file from a base id plus version string, or, in the overload below, from a
        /// version entity.
        /// </summary>
        Task<Stream> GetFileAsync(long baseEntityId, string version);

        Task<Stream> GetFileAsync(T version);
    }
}
