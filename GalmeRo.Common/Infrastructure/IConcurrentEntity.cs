namespace GalmeRo.Common.Infrastructure;

/// <summary>
/// An entity whose RowVersion, as the client last read it, decides the concurrency check on update
/// (see ConcurrencyInterceptor).
/// </summary>
public interface IConcurrentEntity
{
    byte[] RowVersion { get; set; }
}
