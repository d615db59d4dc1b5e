/*
 * Helpers that render enum values as text: a Description attribute lookup and a file-type
 * extension.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Enums = GalmeRo.Common.Enums;

namespace GalmeRo.Common.Extensions;

public static class EnumExtensions
{
    public static string GetDescription(this Enum value)
    {
        var field = value.GetType().GetField(value.ToString());
        // Members without a Description attribute, or values that name no field, return
        // ToString().
        return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
    }

    public static string ToExtensionString(this Enums.FileType fileType)
    {
        return fileType == Enums.FileType.TarGzip ? ".tar.gz" : ".zip";
    }
}
