/*
 * Archive kinds, with Unknown as the zero default.
 */
namespace GalmeRo.Common.Enums
{
    public enum ArchiveType
    {
        Unknown,
        TarGZip,
        ZipUtf8,
        Zip866
    }
}
