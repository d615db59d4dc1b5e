/*
 * Declares two asynchronous reads over a caller-supplied stream, each of which can be cancelled
 * through an optional token.
 */
using GalmeRo.Common.Attributes;
using GalmeRo.Common.Enums;
using GalmeRo.Common.SerializationTypes;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

[MasterService]
public interface IEvvivioProjectService
{
    Task<bool> HasDependenciesAsync(Stream stream, ArchiveType archiveType, CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes an entry point name where the dependency check takes an archive type.
    /// </summary>
    Task<ProjectParameters> GetParametersAsync(Stream stream,
        string entryPoint, CancellationToken cancellationToken = default);
}
