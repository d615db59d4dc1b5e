/*
 * Declares archive handling over streams: detecting extension, archive type and file type, opening
 * an IArchiveReader, and mapping between file types, archive types and extensions.
 */
using GalmeRo.Common.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IZipService
{
    string GetArchiveExtension(Stream stream);
    ArchiveType GetArchiveType(Stream stream);
    FileType GetFileType(Stream stream);
    FileType GetFileType(ArchiveType archiveType);

    IArchiveReader GetArchiveReader(Stream stream, bool leaveOpen, ArchiveType archiveType, CancellationToken cancellationToken = default);
    string GetArchiveExtensionByFileType(FileType fileType);

    /// <summary>
    /// GetMainEntryPoint is the only async member and returns a string.
    /// </summary>
    Task<string>        GetMainEntryPoint(Stream stream);
}
