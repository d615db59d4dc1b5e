/*
 * Opens a NuGet package stream, reads its nuspec metadata and copies the id, version, license,
 * authors, tags and description into a NuspecModel, joining author and tag lists with a comma and
 * a space.
 */
using System.IO;
using System.Text.RegularExpressions;
using NuGet.Packaging;
using GalmeRo.BusinessLogic.Abstractions.Models;

namespace GalmeRo.BusinessLogic.Services;

public static class NugetReader
{
    private static string EnumerableFormat(string row)
    {
        // Each run of whitespace and commas becomes one separator, so "a  b,c" gives "a, b, c".
        var normalizeEndSpace = new Regex(@"([\s,]+)");
        return normalizeEndSpace.Replace(row, @", ");
    }

    public static NuspecModel ReadNuspec(Stream stream)
    {
        using var packageArchiveReader = new PackageArchiveReader(stream);
        var nuspec = packageArchiveReader.NuspecReader;
        return new NuspecModel
        {
            Name = nuspec.GetId(),
            Version = nuspec.GetVersion()?.ToString(),
            License = nuspec.GetLicenseMetadata()?.License,
            Authors = EnumerableFormat(nuspec.GetAuthors()),
            Tags = EnumerableFormat(nuspec.GetTags()),
            Description = nuspec.GetDescription()
        };
    }
}
