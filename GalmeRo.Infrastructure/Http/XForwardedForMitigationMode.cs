namespace GalmeRo.Infrastructure.Http;

/// <summary>
/// Controls processing of the X-Forwarded-For request header.
/// </summary>
public enum XForwardedForMitigationMode
{
    /// <summary>Do not process X-Forwarded-For. Use the immediate connection's remote IP.</summary>
    Disabled,
    /// <summary>Only accept X-Forwarded-For from a configured trusted proxy IP or network range.</summary>
    Strict,
    /// <summary>Accept X-Forwarded-For from any caller.</summary>
    Permissive
}
