/*
 * Fills the claims of an OAuth sign-in from the provider's user-info endpoint while the
 * authentication ticket is being created. OnCreatingTicket fetches the user-info JSON using the
 * access token. It then takes the user name and email either from property names configured under
 * OAuth:ClaimMappings or from the standard preferred_username and email properties.
 */
using Microsoft.AspNetCore.Authentication.OAuth;
using Microsoft.Extensions.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GalmeRo.UserAuthentication.Strategies.OpenId;

public sealed class OpenIdAuthenticationTicketHandler
{
    public const string LOGIN_PROVIDER_NAME = "OpenID";

    private readonly IConfiguration _configuration;

    public OpenIdAuthenticationTicketHandler(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    public async Task OnCreatingTicket(OAuthCreatingTicketContext context)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, context.Options.UserInformationEndpoint);
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", context.AccessToken);
        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

        var response = await context.Backchannel.SendAsync(request, context.HttpContext.RequestAborted);
        // A failing status fails the ticket and returns before any claim is added.
        if (!response.IsSuccessStatusCode)
        {
            context.Fail($"OpenID UserInfo endpoint returned {response.StatusCode}");
            return;
        }

        var userInfoString = await response.Content.ReadAsStringAsync();
        var userInfoObject = JsonNode.Parse(userInfoString);

        // The configured mapping is tried first; if it is unset, or the mapped property is absent,
        // preferred_username is used. The same value becomes both NameIdentifier, the key the
        // strategy looks users up by, and Name.
        var userName = GetMappedClaimValue(userInfoObject, "Name") ?? userInfoObject?["preferred_username"]?.GetValue<string>();
        if (!string.IsNullOrEmpty(userName))
        {
            context.Identity?.AddClaim(new Claim(ClaimTypes.NameIdentifier, userName));
            context.Identity?.AddClaim(new Claim(ClaimTypes.Name, userName));
        }

        var email = GetMappedClaimValue(userInfoObject, "Email") ?? userInfoObject?["email"]?.GetValue<string>();
        if (!string.IsNullOrEmpty(email))
        {
            context.Identity?.AddClaim(new Claim(ClaimTypes.Email, email));
        }
    }

    private string? GetMappedClaimValue(System.Text.Json.Nodes.JsonNode? userInfoObject, string claimName)
    {
        // For example, with OAuth:ClaimMappings:Email set to "mail", the Email lookup reads the
        // "mail" property. A blank or missing setting returns null, so the caller falls back to
        // its default property.
        var claimType = _configuration.GetValue<string>($"OAuth:ClaimMappings:{claimName}");

        if (!string.IsNullOrWhiteSpace(claimType))
        {
            return userInfoObject?[claimType]?.GetValue<string>();
        }

        return null;
    }
}
