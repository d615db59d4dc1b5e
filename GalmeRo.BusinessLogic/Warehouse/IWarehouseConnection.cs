using static GalmeRo.Common.Enums.WarehouseStatic;

namespace GalmeRo.BusinessLogic.Warehouse
{
    /// <summary>
    /// Life cycle of a connection to one file storage (warehouse) provider.
    /// </summary>
    public interface IWarehouseConnection : IDisposable
    {
        WarehouseProviderType Type { get; }

        bool IsConnected { get; }

        /// <summary>Applies the provider's decrypted configuration (JSON parameters).</summary>
        void Configure(string settings);

        void Connect();

        void Disconnect();

        void Abort();
    }

    /// <summary>
    /// File operations of a warehouse provider on the stored entities of type M.
    /// </summary>
    public interface IWarehouseConnectionComposition<M> : IDisposable
    {
        Task CreateAsync(M model, Stream stream);

        Task CreateAsync(M model);

        Task DeleteAsync(M model);

        Task<Stream> GetAsync(M model);

        Task UpdateAsync(M model, Stream stream);

        Task UpdateAsync(M model);
    }

    /// <summary>
    /// A warehouse connection together with its file operations on M.
    /// </summary>
    public interface IWarehouseConnection<M> : IWarehouseConnection, IWarehouseConnectionComposition<M>
    {
    }
}
