/*
 * Settings for X-Forwarded-For handling: known proxies and networks, a mitigation mode, an
 * optional forward limit.
 */
namespace GalmeRo.Infrastructure.Http;

public record ForwardedForHeaderSettings
{
    public string[] KnownProxies { get; set; } = [];

    public string[] KnownNetworks { get; set; } = [];

    public XForwardedForMitigationMode MitigationMode { get; set; }

    public int? ForwardLimit { get; set; }
}
