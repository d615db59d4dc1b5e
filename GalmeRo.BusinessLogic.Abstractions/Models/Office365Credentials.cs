/*
 * Positional record carrying four strings: tenant, client and user object identifiers plus a
 * client secret.
 */
using System.Diagnostics.CodeAnalysis;

namespace GalmeRo.BusinessLogic.Abstractions.Models
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public record Office365Credentials(string TenantId, string ClientId, string ClientSecret, string UserObjectId);
}
