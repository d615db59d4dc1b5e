namespace GalmeRo.Common.Enums;

/// <summary>
/// Each member has a FileType member of the same name (see FileTypesConverter).
/// </summary>
public enum DependencyType
{
    Zip,
    TarGzip
}
