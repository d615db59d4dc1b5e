/*
 * Resolves a project version from its id, opens the version's stored file and streams it to the
 * caller in chunks of at most 32 KB.
 */
using System.Runtime.CompilerServices;
using EVVIVIO.RPA.Contracts.SignalR.Hubs;
using GalmeRo.BusinessLogic.Abstractions.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;

namespace GalmeRo.BusinessLogic.Hubs;

/// <summary>
/// Streams a project version's file to the agent that was sent only its file id and hash
/// (IAgentHubService.RunRobotWithoutProjectBinaryAsync).
/// </summary>
[Authorize]
public class ProjectHub : Hub, IProjectHub
{
    private readonly IProjectService _projectService;

    public ProjectHub(IProjectService projectService)
    {
        _projectService = projectService;
    }

    public async IAsyncEnumerable<byte[]> GetFileAsync(string projectVersionFileId,
        [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        // Guid.Parse throws on a malformed id, which ends the stream before any file is opened.
        var projectVersion = await _projectService.GetVersionAsync(Guid.Parse(projectVersionFileId));
        // The file is disposed when the stream completes or the client cancels it.
        await using var stream = await _projectService.GetFileAsync(projectVersion);
        await foreach (var chunk in stream.ReadChunksAsync(cancellationToken))
        {
            yield return chunk;
        }
    }
}
