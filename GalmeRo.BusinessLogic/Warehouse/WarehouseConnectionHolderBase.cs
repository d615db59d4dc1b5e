namespace GalmeRo.BusinessLogic.Warehouse
{
    /// <summary>
    /// Holds a configured warehouse connection for stored entities of type TM; disposing the holder
    /// disposes the connection.
    /// </summary>
    public class WarehouseConnectionHolderBase<TM> : IDisposable
    {
        private readonly IWarehouseConnection _connection;

        public WarehouseConnectionHolderBase(IWarehouseConnection connection, IWarehouseConnectionComposition<TM> composition)
        {
            _connection = connection;
            Connection = composition;
        }

        /// <summary>The file operations of the held connection.</summary>
        public IWarehouseConnectionComposition<TM> Connection { get; }

        public void Connect() => _connection.Connect();

        /// <summary>True when the held connection reports itself connected.</summary>
        public bool EnsureConnected() => _connection.IsConnected;

        public void Dispose()
        {
            _connection.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
