/*
 * Stores uploaded bytes on disk and reads them back through IdpFile metadata. UploadFileAsync
 * creates the IdpFile with a new Guid and a dated folder under the configured storage directory,
 * then writes the bytes as the Guid with an .isf extension. GetFileByIdAsync loads the IdpFile by
 * id from the database and rebuilds that same path. The IdpFile row itself is not saved here.
 */
using GalmeRo.Common.Infrastructure;
using GalmeRo.IDP.Core.Interfaces;
using GalmeRo.IDP.Core.Models.Configuration;
using GalmeRo.IDP.Core.Models.Entities;

namespace GalmeRo.IDP.Services;

public class IdpStorageService : IIdpStorageService
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    private const string DefaultStorageFileExtension = ".isf";

    private readonly string _defaultPath;

    public IdpStorageService(IdpConfiguration idpConfig, IMasterDatabaseFactory databaseFactory)
    {
        _defaultPath = idpConfig.Storage.Dir;
        _databaseFactory = databaseFactory;
    }

    public async Task<byte[]> GetFileByIdAsync(long id)
    {
        var f = await _databaseFactory.GetByIdAsync<IdpFile>(id);

        if (f == null)
        {
            throw new Exception("Idp file not found in storage");
        }

        // The path uses only FilePath, Guid and .isf, so FileName and FileExtension play no part
        // in finding the bytes.
        return await File.ReadAllBytesAsync(Path.Combine(f.FilePath, Path.ChangeExtension(f.Guid.ToString(), DefaultStorageFileExtension)));
    }

    public async Task<IdpFile> UploadFileAsync(byte[] fileBytes,string fileName)
    {
        var f = new IdpFile()
        {
            Guid = Guid.NewGuid(),
            CreatedDate = DateTime.UtcNow,
            FileExtension = Path.GetExtension(fileName),
            FileName = fileName,
            FilePath = GeneratePath()
        };

        await AddFileToStorage(f, fileBytes);

        return f;
    }

    private string GeneratePath()
    {
        var basePath = _defaultPath;
        // Uses local time with unpadded parts, so month 3 gives folder 3, not 03; a relative
        // configured directory is resolved against the current working directory.
        return Path.GetFullPath(Path.Combine(basePath, $"{DateTime.Now.Year}\\{DateTime.Now.Month}\\{DateTime.Now.Day}"));
    }
    /// <summary>
    /// Writes nothing when FilePath is null; any failure in creating the folder or writing surfaces
    /// as a generic exception without the original as inner exception.
    /// </summary>
    private static async Task AddFileToStorage(IdpFile idpFile, byte[] file)
    {
        // get path
        if (idpFile.FilePath != null)
        {
            // path for file
            var path = Path.Combine(idpFile.FilePath, Path.ChangeExtension(idpFile.Guid.ToString(), DefaultStorageFileExtension));

            try
            {
                // create directory if not exists
                if (!Directory.Exists(idpFile.FilePath))
                {
                    Directory.CreateDirectory(idpFile.FilePath);
                }

                // write file to path
                await File.WriteAllBytesAsync(path, file);
            }
            catch
            {
                // can not write to file
                throw new Exception("Could not add file to idp storage");
            }
        }
    }
}
