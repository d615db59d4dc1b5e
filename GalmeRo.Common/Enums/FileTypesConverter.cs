/*
 * Maps a DependencyType to the FileType member of the same name. Enum.Parse throws
 * ArgumentException when no FileType member matches.
 */
using System;

namespace GalmeRo.Common.Enums;

public static class FileTypesConverter
{
    public static FileType Convert(DependencyType type)
    {
        return Enum.Parse<FileType>(type.ToString());
    }
}
