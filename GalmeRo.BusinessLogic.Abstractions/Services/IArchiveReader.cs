/*
 * Reads archive entries; it is both IDisposable and IAsyncDisposable, so callers must dispose it
 * after use.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Services;
public interface IArchiveReader : IDisposable, IAsyncDisposable
{
	/// <summary>
	/// The stream and path results are nullable, so a caller must handle a null result.
	/// </summary>
	Task<Stream?> FirstEntryAsync(string extension);
	Task<string?> FirstEntryPathAsync(string extension);
	Task<List<string?>> AllEntriesAsync();
}
