using System.Formats.Tar;
using System.IO.Compression;
using System.Text;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Enums;

namespace GalmeRo.BusinessLogic.Services;

/// <summary>
/// Reads zip (UTF-8 or code page 866 entry names) and tar.gz archives. Entries are matched by the
/// end of their path, ignoring case; a found entry is returned as an in-memory copy. A tar.gz is
/// read again from its start for every call, so its stream must be seekable.
/// </summary>
public sealed class ArchiveReader : IArchiveReader
{
    static ArchiveReader()
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    private readonly Stream _stream;
    private readonly bool _leaveOpen;
    private readonly CancellationToken _cancellationToken;
    private readonly ZipArchive? _zipArchive;
    private readonly long _tarStart;

    public ArchiveReader(Stream stream, bool leaveOpen, ArchiveType archiveType, CancellationToken cancellationToken = default)
    {
        _stream = stream;
        _leaveOpen = leaveOpen;
        _cancellationToken = cancellationToken;

        switch (archiveType)
        {
            case ArchiveType.ZipUtf8:
                _zipArchive = new ZipArchive(stream, ZipArchiveMode.Read, leaveOpen, Encoding.UTF8);
                break;
            case ArchiveType.Zip866:
                _zipArchive = new ZipArchive(stream, ZipArchiveMode.Read, leaveOpen, Encoding.GetEncoding(866));
                break;
            case ArchiveType.TarGZip:
                _tarStart = stream.Position;
                break;
            default:
                throw new InvalidDataException("The file is neither a zip nor a tar.gz archive");
        }
    }

    /// <summary>
    /// Copy of the first entry whose path ends with <paramref name="extension"/>, or Stream.Null
    /// when there is none.
    /// </summary>
    public async Task<Stream?> FirstEntryAsync(string extension)
    {
        if (_zipArchive is not null)
        {
            var entry = _zipArchive.Entries.FirstOrDefault(e => Matches(e.FullName, extension));
            if (entry is null)
            {
                return Stream.Null;
            }

            await using var entryStream = entry.Open();
            return await CopyAsync(entryStream);
        }

        Stream? result = Stream.Null;
        await ForEachTarEntryAsync(async entry =>
        {
            if (entry.DataStream is null || !Matches(entry.Name, extension))
            {
                return false;
            }

            result = await CopyAsync(entry.DataStream);
            return true;
        });

        return result;
    }

    /// <summary>
    /// Path of the first entry whose path ends with <paramref name="extension"/>, or null.
    /// </summary>
    public async Task<string?> FirstEntryPathAsync(string extension)
    {
        if (_zipArchive is not null)
        {
            return _zipArchive.Entries.FirstOrDefault(e => Matches(e.FullName, extension))?.FullName;
        }

        string? result = null;
        await ForEachTarEntryAsync(entry =>
        {
            if (!Matches(entry.Name, extension))
            {
                return Task.FromResult(false);
            }

            result = entry.Name;
            return Task.FromResult(true);
        });

        return result;
    }

    /// <summary>
    /// Paths of all entries, folders included, in archive order.
    /// </summary>
    public async Task<List<string?>> AllEntriesAsync()
    {
        if (_zipArchive is not null)
        {
            return _zipArchive.Entries.Select(e => (string?)e.FullName).ToList();
        }

        var result = new List<string?>();
        await ForEachTarEntryAsync(entry =>
        {
            result.Add(entry.Name);
            return Task.FromResult(false);
        });

        return result;
    }

    public void Dispose()
    {
        if (_zipArchive is not null)
        {
            _zipArchive.Dispose();
        }
        else if (!_leaveOpen)
        {
            _stream.Dispose();
        }
    }

    public ValueTask DisposeAsync()
    {
        Dispose();
        return ValueTask.CompletedTask;
    }

    private static bool Matches(string path, string extension)
    {
        return path.EndsWith(extension, StringComparison.OrdinalIgnoreCase);
    }

    private async Task<MemoryStream> CopyAsync(Stream source)
    {
        var copy = new MemoryStream();
        await source.CopyToAsync(copy, _cancellationToken);
        copy.Position = 0;
        return copy;
    }

    /// <summary>
    /// Reads the tar.gz from its start and calls <paramref name="visit"/> for each entry until it
    /// returns true.
    /// </summary>
    private async Task ForEachTarEntryAsync(Func<TarEntry, Task<bool>> visit)
    {
        _stream.Position = _tarStart;

        await using var gzip = new GZipStream(_stream, CompressionMode.Decompress, leaveOpen: true);
        await using var tarReader = new TarReader(gzip, leaveOpen: true);

        while (await tarReader.GetNextEntryAsync(copyData: false, _cancellationToken) is { } entry)
        {
            if (await visit(entry))
            {
                return;
            }
        }
    }
}
