namespace GalmeRo.Common.Enums;

/// <summary>
/// Scopes a personal access token can grant. No scope is named anywhere in the code: the only use
/// is SystemMasterUser.GetUserTokenScopes, which grants every value.
/// </summary>
public enum PatScope
{
}
