using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Extensions;

namespace GalmeRo.BusinessLogic.Services;

/// <summary>
/// Recognises project archives by their first bytes: gzip (tar.gz) or zip, where a zip whose first
/// entry has the UTF-8 name flag (general purpose bit 11) is ZipUtf8 and any other zip Zip866 (names
/// in code page 866). The stream must be seekable; its position is restored after the check.
/// </summary>
public class ZipService : IZipService
{
    public string GetArchiveExtension(Stream stream)
    {
        return GetArchiveExtensionByFileType(GetFileType(stream));
    }

    public ArchiveType GetArchiveType(Stream stream)
    {
        var start = stream.Position;
        var header = new byte[8];
        var read = 0;

        try
        {
            int count;
            while (read < header.Length && (count = stream.Read(header, read, header.Length - read)) > 0)
            {
                read += count;
            }
        }
        finally
        {
            stream.Position = start;
        }

        if (read >= 2 && header[0] == 0x1F && header[1] == 0x8B)
        {
            return ArchiveType.TarGZip;
        }

        if (read >= 8 && header[0] == 0x50 && header[1] == 0x4B && header[2] == 0x03 && header[3] == 0x04)
        {
            var generalPurposeFlag = header[6] | (header[7] << 8);
            return (generalPurposeFlag & 0x0800) != 0 ? ArchiveType.ZipUtf8 : ArchiveType.Zip866;
        }

        // An empty zip has only the end-of-central-directory record; its names need no encoding.
        if (read >= 4 && header[0] == 0x50 && header[1] == 0x4B && header[2] == 0x05 && header[3] == 0x06)
        {
            return ArchiveType.ZipUtf8;
        }

        return ArchiveType.Unknown;
    }

    public FileType GetFileType(Stream stream)
    {
        return GetFileType(GetArchiveType(stream));
    }

    /// <summary>
    /// Throws InvalidDataException for an archive that is neither zip nor tar.gz.
    /// </summary>
    public FileType GetFileType(ArchiveType archiveType)
    {
        return archiveType switch
        {
            ArchiveType.TarGZip => FileType.TarGzip,
            ArchiveType.ZipUtf8 or ArchiveType.Zip866 => FileType.Zip,
            _ => throw new InvalidDataException("The file is neither a zip nor a tar.gz archive")
        };
    }

    public IArchiveReader GetArchiveReader(Stream stream, bool leaveOpen, ArchiveType archiveType,
        CancellationToken cancellationToken = default)
    {
        return new ArchiveReader(stream, leaveOpen, archiveType, cancellationToken);
    }

    public string GetArchiveExtensionByFileType(FileType fileType)
    {
        return fileType.ToExtensionString();
    }

    /// <summary>
    /// Path of the project's entry point file: the first entry with the entry point extension
    /// (.evvivio), or an empty string when there is none.
    /// </summary>
    public async Task<string> GetMainEntryPoint(Stream stream)
    {
        await using var reader = GetArchiveReader(stream, true, GetArchiveType(stream));

        return await reader.FirstEntryPathAsync(Projects.EVVIVIO_PROJECT_ENTRYPOINT_EXTENSION) ?? string.Empty;
    }
}
