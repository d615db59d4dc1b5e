using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using static GalmeRo.Common.Enums.WarehouseStatic;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.BusinessLogic.Warehouse.Providers
{
    /// <summary>
    /// Master Database storage connection. 
    /// The class is used to modify in storage infrastructure entities.
    /// </summary>
    public class MasterDbConnection<M>
        : IWarehouseConnection<M>
        where M : class, IStoredEntity, new()
    {
        /// <summary>Gets factory used to access the master database.</summary>
        private readonly IMasterDatabaseFactory _masterDatabaseFactory;

        /// <summary>Gets value that is true if the class was disposed.</summary>
        private bool _disposed;

        /// <summary>Gets value that is true if the class is connected to storage.</summary>
        private bool _isConnected;

        /// <summary>
        /// The factory is not null-checked here; a null factory only makes EnsureConnected report
        /// false.
        /// </summary>
        public MasterDbConnection(IMasterDatabaseFactory masterDatabaseFactory)
        {
            _masterDatabaseFactory = masterDatabaseFactory;
        }

        /// <summary>Gets type of the warehouse provider.</summary>
        public WarehouseProviderType Type { get; }

        /// <summary>Gets value that is true if the provider is connected to relative storage.</summary>
        public bool IsConnected => _isConnected;

        /// <summary>Close current connection to the storage.</summary>
        public void Abort() =>
            Disconnect();

        /// <summary>Configure the warehouse provider.</summary>
        public void Configure(string settings)
        {
        }

        /// <summary>Open connection to data resource using configured settings.</summary>
        public void Connect()
        {
            // Sets the flag only when not already connected; no database connection is opened, so
            // repeated calls are harmless.
            if (!EnsureConnected())
                _isConnected = true;
        }

        /// <summary>
        /// Creates a new file item.
        /// </summary>
        /// <param name="model">The model data.</param>
        /// <param name="stream">The new file stream.</param>
        public async Task CreateAsync(M model, Stream stream)
        {
            // The file content is written into the model before the create call; the create
            // overload itself stores nothing, so persisting the model is left to the caller's
            // context.
            model.SaveFile(stream);
            await CreateAsync(model);
        }

        /// <summary>
        /// Creates a new file item.
        /// </summary>
        /// <param name="model">The model data.</param>
        public Task CreateAsync(M model)
        {
            // Nothing is written here; the file data travels with the model entity and is saved
            // when that entity is saved.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Remove file according to the defined file descriptor.
        /// </summary>
        /// <param name="model">The model data.</param>
        public Task DeleteAsync(M model)
        {
            // Replaces the file data with an empty instance rather than removing a row; the change
            // takes effect only when the owning entity is saved.
            model.FileData = new StoredFileData();
            return Task.CompletedTask;
        }

        /// <summary>Close active connection and release resources.</summary>
        public void Disconnect()
        {
            _isConnected = false;
        }

        /// <summary>Execute job for release resources.</summary>
        public void Dispose()
        {
            // Suppressing finalization is fine because the class has no finalizer and holds no
            // unmanaged resources.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns a copy of the stored file data.
        /// </summary>
        /// <param name="model">The model data.</param>
        /// <returns>A stream object with copied stored file data.</returns>
        public async Task<Stream> GetAsync(M model)
        {
            // Throws InvalidOperationException when FileId is null, so callers must pass a model
            // that already has a stored file.
            return await GetAsync(model.FileId.Value);
        }

        private async Task<Stream> GetAsync(Guid id)
        {
            // Reads through a fresh transaction from the factory instead of the model's own
            // tracked data, so the stream reflects what is stored.
            var item = await _masterDatabaseFactory.RunInTransactionAsync(async db =>
            {
                // FileData is a navigation property and would be empty without the Include, making
                // GetFileStream return no content.
                return db
                    .Set<M>()
                    .Include(p => p.FileData)
                    .FirstOrDefault(x => x.FileId == id);
            }, null);

            // A missing record yields an empty stream rather than null, so callers can read it
            // without a null check.
            if (item == null)
                return Stream.Null;

            return item.GetFileStream();
        }

        /// <summary>
        /// Updates the existing file item.
        /// </summary>
        /// <param name="model">The model data.</param>
        /// <param name="stream">The updated file stream.</param>
        public Task UpdateAsync(M model, Stream stream)
        {
            // Like the create overload, only the model is changed; saving it is left to the
            // caller.
            model.SaveFile(stream);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Updates the existing file item.
        /// </summary>
        /// <param name="model">The model data (not used).</param>
        public Task UpdateAsync(M model)
        {
            throw new NotImplementedException();
        }

        /// <summary>Dispose job for release resources.</summary>
        /// <param name="disposing">Value that is true to dispose the managed resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Runs the cleanup at most once and only on the managed-dispose path.
            if (!_disposed && disposing)
            {
                Disconnect();
                _disposed = true;
            }
        }

        /// <summary>Check if the connection was established.</summary>
        /// <returns>True if the connection is established.</returns>
        private bool EnsureConnected()
        {
            // True only when a factory exists and Connect has already set the flag.
            return _masterDatabaseFactory != null && _isConnected;
        }
    }
}
