/*
 * Finds things inside a project archive (zip-like stream) through the zip service: whether its
 * first ".pixproj" entry declares project dependencies, and the project parameters held in a given
 * entry. Both methods detect the archive type when needed, open a reader over the caller's stream,
 * pull one entry and parse it as XML.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Helpers;
using GalmeRo.Common.SerializationTypes;

namespace GalmeRo.BusinessLogic.Services;

public class EvvivioProjectService : IEvvivioProjectService
{
    private readonly IZipService _zipService;

    public EvvivioProjectService(IZipService zipService)
    {
        _zipService = zipService;
    }

    /// <summary>
    /// An archiveType of Unknown triggers detection from the stream, so callers that already know
    /// the type can skip that step.
    /// </summary>
    public async Task<bool> HasDependenciesAsync(
        Stream stream,
        ArchiveType archiveType = ArchiveType.Unknown,
        CancellationToken cancellationToken = default)
    {
        if (archiveType == ArchiveType.Unknown)
        {
            archiveType = _zipService.GetArchiveType(stream);
        }

        await using var archiveReader = _zipService.GetArchiveReader(stream, true, archiveType, cancellationToken);
        Stream? evvivioProjectStream = await archiveReader.FirstEntryAsync(".pixproj");

        // The XmlTextReader is built before the Stream.Null check, but the && below
        // short-circuits, so it is only read when a real entry came back.
        using var xmlReader = new XmlTextReader(evvivioProjectStream) { XmlResolver = null };
        return evvivioProjectStream != Stream.Null && XmlReadHelper.ContainsElement(xmlReader, "ProjectDependency");

    }

    public async Task<ProjectParameters?> GetParametersAsync(
        Stream stream,
        string entryPoint,
        CancellationToken cancellationToken = default)
    {
        // Unlike HasDependenciesAsync, the archive type is always detected here.
        ArchiveType archiveType = _zipService.GetArchiveType(stream);

        ProjectParameters? projectParameters = null;
        await using var archiveReader = _zipService.GetArchiveReader(stream, true, archiveType, cancellationToken);
        await using Stream? evvivioProjectStream = await archiveReader.FirstEntryAsync(entryPoint);

        var xmlDoc = new XmlDocument();
        xmlDoc.Load(evvivioProjectStream);

        XmlNode? xmlNodeParams = null;
        // Only direct children of the root are scanned, and the first one named "Params" wins; a
        // "Params" element nested deeper is not found.
        if (xmlDoc.DocumentElement is { } documentElement)
        {
            for (var i = 0; i < documentElement.ChildNodes.Count; i++)
            {
                XmlNode? node = documentElement.ChildNodes[i];
                if (node?.Name != "Params")
                {
                    continue;
                }

                xmlNodeParams = node;
                break;
            }
        }

        var xmlSerializer = new XmlSerializer(typeof(ProjectParameters));

        // A document without a root or without a direct "Params" child yields null instead of an
        // exception.
        if (xmlNodeParams == null)
        {
            return projectParameters;
        }

        // Reading from the node alone makes "Params" the root the serializer sees, so
        // ProjectParameters must map to that element name.
        using var xmlReader = new XmlNodeReader(xmlNodeParams);

        projectParameters = (ProjectParameters?)xmlSerializer.Deserialize(xmlReader);

        return projectParameters;
    }
}
