/*
 * Provides generic operations on IStoredEntity records and their file content: create from a
 * stream, connect, ensure a hash, read the file as a stream, and delete it.
 */
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IStoredEntityService
    {
        /// <summary>
        /// Create and EnsureHash take an IMasterDataBase context supplied by the caller, unlike the
        /// other three methods.
        /// </summary>
        Task<TM> CreateAsync<TM>(IMasterDataBase context, TM storedEntity, Stream fileStream) where TM : class, IStoredEntity;
        Task<bool> Connect<TM>(TM storedEntity) where TM : class, IStoredEntity;
        Task<TM> EnsureHashAsync<TM>(IMasterDataBase context, TM storedEntity) where TM : class, IStoredEntity;
        Task<Stream> GetFileAsync<TM>(TM storedEntity) where TM : class, IStoredEntity;
        Task<bool> DeleteFileAsync<TM>(TM storedEntity) where TM : class, IStoredEntity;
    }
}
