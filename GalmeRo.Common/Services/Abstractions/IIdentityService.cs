/*
 * Builds claims identities for agents and hosts and turns a claims identity into a string token.
 */
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Common.Services.Abstractions;

public interface IIdentityService
{
    string BuildTokenByClaims(System.Security.Claims.ClaimsIdentity identity);

    System.Security.Claims.ClaimsIdentity GetAgentIdentity(Agent agent);

    System.Security.Claims.ClaimsIdentity GetHostIdentity(Host host);
}
