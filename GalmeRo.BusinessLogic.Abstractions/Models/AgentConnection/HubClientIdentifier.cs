/*
 * Builds an identity for a SignalR caller from its hub context. A user name is required, and a
 * numeric name also becomes Id. When an HTTP context exists, the X-Client header supplies the
 * version and the connection supplies the IP address.
 */
using Microsoft.AspNetCore.SignalR;

using NuGet.Versioning;

using GalmeRo.Common.Helpers;

namespace GalmeRo.BusinessLogic.Abstractions.Models.AgentConnection;

public sealed class HubClientIdentifier
{
  private const string CLIENT_VERSION_HEADER_NAME = "X-Client";

  public HubClientIdentifier(HubCallerContext context)
  {
    if (string.IsNullOrEmpty(context.User?.Identity?.Name))
    {
      throw new UnauthorizedAccessException("HubClientIdentifier - Context is empty");
    }

    Name = context.User.Identity.Name;

    // Id stays null when the name is not a whole number, for example "agent-7".
    if (long.TryParse(context.User?.Identity?.Name, out var id))
    {
      Id = id;
    }

    var httpContext = context.GetHttpContext();
    if (httpContext is not null)
    {
      if (httpContext.Request.Headers.TryGetValue(CLIENT_VERSION_HEADER_NAME, out var headerValue))
      {
        // The header must have the form name/version: "Agent/1.2.3" gives version 1.2.3, and any
        // other shape leaves Version null.
        string[] clientString = headerValue.FirstOrDefault()?.Split("/");

        if (clientString is not null
            && clientString.Length == 2
            && NuGetVersion.TryParse(clientString[1], out var version))
        {
          Version = version;
        }
      }

      IPAddress = IpAddressHelper.GetFromSignalR(context);
    }
  }

  public long? Id { get; init; }

  public string Name { get; init; }

  public NuGetVersion Version { get; init; }

  public string IPAddress { get; init; }
}
