/*
 * Authorization policy names kept as constants, so every reference to a policy uses the same
 * string.
 */
namespace GalmeRo.Common.Constants;

// ReSharper disable once InconsistentNaming
public class AuthorizationConstants
{
    public const string ApiTargetTokenPolicy = "ApiTargetToken";

    public const string HubTargetTokenPolicy = "HubTargetToken";

    public const string ApiOrHubTargetTokenPolicy = "ApiOrHubTargetToken";

    public const string AppAuthenticatedPolicy = "AppAuthenticated";
}
