/*
 * Turns agents and hosts into claims identities and signs a claims identity into a compact JWT
 * string. A caller builds the claims with GetAgentIdentity or GetHostIdentity, then passes the
 * result to BuildTokenByClaims, which signs it with the key given at construction.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Microsoft.IdentityModel.Tokens;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Services.Abstractions;

namespace GalmeRo.BusinessLogic.Services
{
    public class IdentityService : IIdentityService
    {
        /// <summary>
        /// Built once from the injected key and reused for every token, so all tokens are
        /// HMAC-SHA256 signed with that one symmetric key.
        /// </summary>
        private readonly SigningCredentials _signingCreds;

        public IdentityService(SymmetricSecurityKey securityKey)
        {
            _signingCreds = new SigningCredentials(securityKey, SecurityAlgorithms.HmacSha256);
        }

        public string BuildTokenByClaims(ClaimsIdentity identity)
        {
            var now = DateTime.UtcNow;
            // The token is valid from creation until 24 hours later; issued at 10:00 UTC, it
            // expires at 10:00 UTC the next day.
            var token = new JwtSecurityToken(
                claims: identity.Claims,
                notBefore: now,
                expires: now.AddHours(24),
                signingCredentials: _signingCreds);

            var handler = new JwtSecurityTokenHandler();
            var encodedToken = handler.WriteToken(token);

            return encodedToken;
        }

        public ClaimsIdentity? GetAgentIdentity(Agent agent)
        {
            // A null agent and a soft-deleted agent both yield no identity, so callers must check
            // for null before building a token.
            if (agent == null)
            {
                return null;
            }

            if (agent.IsDeleted)
            {
                return null;
            }

            // The first claim uses the same type string as ClaimTypes.Name, which is the name
            // claim type set below, so the identity's Name resolves to the agent's ClientId.
            var claims = new List<Claim>()
            {
                new("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", agent.ClientId),
                new("target", "hub"),
                new("IsAgent", bool.TrueString)
            };

            var accessGroups = string.Empty;
            if (agent.AgentGroups is { Count: > 0 })
            {
                // Access group ids are flattened across all agent groups and de-duplicated; groups
                // holding {1,2} and {2,3} give "1,2,3".
                var accessGroupIds =
                    agent.AgentGroups
                        .SelectMany(s => s.AccessGroups)
                        .Select(s => s.Id)
                        .Distinct();

                accessGroups = string.Join(",", accessGroupIds);
            }

            // The AccessGroupId claim is added only when at least one access group id was found.
            if (!string.IsNullOrEmpty(accessGroups))
            {
                claims.Add(new Claim("AccessGroupId", accessGroups));
            }

            return new ClaimsIdentity(
                claims,
                "Token",
                ClaimTypes.Name,
                ClaimTypes.Role
            );
        }

        public ClaimsIdentity? GetHostIdentity(Host host)
        {
            if (host == null)
            {
                return null;
            }

            // Carries only the name and target claims, without the IsAgent and AccessGroupId
            // claims an agent gets.
            return new ClaimsIdentity(
                new[]
                {
                    new Claim(ClaimTypes.Name, host.ClientId),
                    new Claim("target", "hub")
                },
                "Token",
                ClaimTypes.Name,
                ClaimTypes.Role
            );
        }
    }
}
