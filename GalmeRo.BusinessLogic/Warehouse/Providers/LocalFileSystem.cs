/*
 * Stores one file per model under a root directory, with the subdirectory and the file name chosen
 * per file type by FileTypeSettingsProvider. The root comes from the string constructor as a plain
 * path, or from Configure as a JSON object whose "Path" entry falls back to the application base
 * directory. Connect makes sure the root exists, and every create, read, update and delete call
 * resolves the model's full path through GetFileFullPath. Updates replace the file through a
 * "_temp" backup, so a failed write restores the previous content. Deletes also prune the
 * directories that no longer hold any files.
 */
using System.Text.Json;
using GalmeRo.BusinessLogic.Specifications;
using static GalmeRo.Common.Enums.WarehouseStatic;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.BusinessLogic.Warehouse.Providers
{
    public class LocalFileSystem<M> : IWarehouseConnectionComposition<M>,
        IWarehouseConnection where M : IStoredEntity
    {
        private bool _disposed;
        private bool _isConnected;
        /// <summary>
        /// Root directory; every stored path is built beneath it, and DeleteAsync never removes it
        /// or anything above it.
        /// </summary>
        private DirectoryInfo _directory;
        private LocalFileSystemSettings _settings;

        public WarehouseProviderType Type { get; } = WarehouseProviderType.LocalFileSystem;

        public bool IsConnected => _isConnected;

        public LocalFileSystem()
        {
            _directory = new DirectoryInfo("SomePath");
        }

        /// <summary>
        /// Takes a bare directory path, not the JSON object that Configure parses.
        /// </summary>
        public LocalFileSystem(string settings)
        {
            _directory = new DirectoryInfo(settings);
        }

        public void Abort()
        {
            Disconnect();
        }

        /// <summary>
        /// Creates the root on first use; the flag is set only after that succeeds, so a failed
        /// Create leaves IsConnected false.
        /// </summary>
        public void Connect()
        {
            if (!_directory.Exists)
            {
                _directory.Create();
            }

            _isConnected = true;
        }

        public async Task CreateAsync(M model, Stream stream)
        {
            if (stream is null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            // Resolving the path also creates the target subdirectory, so the FileStream below can
            // be opened without a missing-folder error.
            var fullPath = GetFileFullPath(model);
            // An existing file is replaced through UpdateAsync rather than overwritten in place.
            if (!File.Exists(fullPath))
            {
                using var fs = new FileStream(fullPath, FileMode.OpenOrCreate);
                await stream.CopyToAsync(fs);
            }
            else
            {
                await UpdateAsync(model, stream);
            }
        }

        public async Task CreateAsync(M model)
        {
            // The model supplies its own content; a null stream is rejected by the overload called
            // next.
            var stream = model.GetFileStream();
            await CreateAsync(model, stream);
        }

        public Task DeleteAsync(M model)
        {
            // Models without a FileId are ignored and the call completes without touching the
            // disk.
            if (model.FileId.HasValue)
            {
                var fullPath = GetFileFullPath(model);
                File.Delete(fullPath);

                var currentPath = Path.GetDirectoryName(fullPath);

                // Walks up from the file's folder, removing each folder that has no files at any
                // depth, and stops at the first folder that still holds a file or at the root.
                // Example: with root /data and file /data/a/b/f.bin as the only file, /data/a/b
                // and then /data/a are removed, and /data fails the length check.
                while (!string.IsNullOrEmpty(currentPath) && (currentPath.Length > _directory.FullName.Length &&
                       !Directory.EnumerateFiles(currentPath, "*", SearchOption.AllDirectories).Any()))
                {
                    // The parent is taken before the delete; the recursive delete also removes any
                    // empty subfolders left below.
                    var parent = new DirectoryInfo(currentPath).Parent?.FullName;
                    Directory.Delete(currentPath, true);
                    currentPath = parent;
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Only clears the flag; files and the root directory are left in place.
        /// </summary>
        public void Disconnect()
        {
            if (_isConnected)
            {
                _isConnected = false;
            }
        }

        public Task<Stream> GetAsync(M model)
        {
            if (model.FileId.HasValue)
            {
                var fullPath = GetFileFullPath(model);
                if (File.Exists(fullPath))
                {
                    // The caller owns the returned FileStream and must dispose it.
                    return Task.FromResult<Stream>(File.OpenRead(fullPath));
                }
            }

            // A missing FileId or a missing file yields an empty stream, not null or an exception.
            return Task.FromResult(Stream.Null);
        }

        public Task UpdateAsync(M model, Stream stream)
        {
            var fullPath = GetFileFullPath(model);
            // Unlike CreateAsync, updating requires the file to exist already.
            if (!File.Exists(fullPath))
            {
                throw new FileNotFoundException();
            }

            // The backup sits next to the target; for example, /data/a/f.bin is backed up as
            // /data/a/f.bin_temp.
            var fullPathTemp = GetFileFullPathTemp(fullPath);
            var movedAside = false;

            try
            {
                // Only a backup this call made is moved back; if the move itself fails, the file
                // is left as it is.
                File.Move(fullPath,fullPathTemp);
                movedAside = true;
                using (var file = File.Create(fullPath))
                {
                    // The copy runs synchronously even though the method returns a Task.
                    stream.CopyTo(file);
                }
            }
            catch (Exception e)
            {
                if (movedAside)
                {
                    // Restoring overwrites the partly written file with the backup, and the
                    // original exception is wrapped in a FileLoadException.
                    File.Move(fullPathTemp, fullPath, true);
                }
                throw new FileLoadException("Failed to update", fullPath, e);
            }
            finally
            {
                // Runs on success and on failure; after a restore the backup name no longer
                // exists, and File.Delete does nothing for a missing file.
                File.Delete(fullPathTemp);
            }

            return Task.CompletedTask;

        }

        public async Task UpdateAsync(M model)
        {
            // Returns without work when the model has no FileId or yields no stream.
            if (model.FileId.HasValue)
            {
                var stream = model.GetFileStream();
                if (stream is null)
                {
                    return;
                }

                await UpdateAsync(model, stream);
            }
        }
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _directory = null;
                    _settings = null;
                }

                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        
        private string GetFileFullPath(M model)
        {
            // Calling this has a side effect: GetAsync on a missing file still leaves the type's
            // subdirectory behind.
            var typeSettings = FileTypeSettingsProvider.Get(model.FileType);

            var directoryPath = Path.Combine(_directory.FullName, typeSettings.GetDirectory(model));

            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            return Path.Combine(directoryPath, typeSettings.GetFileNameInStorage(model));
        }

        private string GetFileFullPathTemp(string fullPath)
        {
            return fullPath + "_temp";
        }

        /// <summary>
        /// The string must be a JSON object of string values; an empty string uses the application
        /// base directory.
        /// </summary>
        public void Configure(string settings)
        {
            _settings = new LocalFileSystemSettings(settings);
            _directory = new DirectoryInfo(_settings.Path ?? AppContext.BaseDirectory);
        }
    }

    internal class LocalFileSystemSettings
    {
        public string Path { get; set; }

        public LocalFileSystemSettings(string settings)
        {
            var parameters = string.IsNullOrEmpty(settings)
                ? null
                : JsonSerializer.Deserialize<Dictionary<string, string>>(settings);

            // Null parameters give a null Path; a dictionary that lacks the "Path" key makes the
            // indexer throw KeyNotFoundException.
            Path = parameters?["Path"];
        }
    }
}
