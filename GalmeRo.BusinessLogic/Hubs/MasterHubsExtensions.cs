using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;

namespace GalmeRo.BusinessLogic.Hubs;

/// <summary>
/// Maps the hubs at the paths the request classification (HttpContextExtensions.IsHubContext) and
/// the authentication scheme selector already name.
/// </summary>
public static class MasterHubsExtensions
{
    public static IEndpointRouteBuilder MapMasterHubs(this IEndpointRouteBuilder endpoints)
    {
        endpoints.MapHub<AgentHub>("/agentHub");
        endpoints.MapHub<HostHub>("/hostHub");
        endpoints.MapHub<RunnerHub>("/runnerHub");
        endpoints.MapHub<StudioHub>("/studioHub");
        endpoints.MapHub<ProjectHub>("/projectHub");
        endpoints.MapHub<QueueItemAttachmentFileHub>("/attachmentFileHub");
        endpoints.MapHub<DataEventHub>("/dataevents");
        return endpoints;
    }
}
