namespace GalmeRo.Common.Enums;

/// <summary>
/// Type of a stored file. Every type but TarGzip gets the ".zip" extension.
/// </summary>
public enum FileType
{
    Zip,
    TarGzip,
    AttachmentFile
}
