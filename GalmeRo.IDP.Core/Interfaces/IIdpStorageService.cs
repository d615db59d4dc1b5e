using GalmeRo.IDP.Core.Models.Entities;
using System.Threading.Tasks;

namespace GalmeRo.IDP.Core.Interfaces
{
    /// <summary>
    /// Keeps file bytes on disk under the storage directory and their records in the database.
    /// </summary>
    public interface IIdpStorageService
    {
        /// <summary>
        /// Загрузить файл в папку хранилища
        /// </summary>
        /// <param name="fileBytes">Файл</param>
        /// <param name="fileName">Имя файла</param>
        /// <returns>Объект файла</returns>
        Task<IdpFile> UploadFileAsync(byte[] fileBytes, string fileName);

        /// <summary>
        /// Получить файл по идентификатору
        /// </summary>
        /// <param name="id">Идентификатор файла</param>
        /// <returns>Объект файла</returns>
        Task<byte[]> GetFileByIdAsync(long id);
    }
}
