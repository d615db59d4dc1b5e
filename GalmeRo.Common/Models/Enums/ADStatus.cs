namespace GalmeRo.Common.Models.Enums;

/// <summary>
/// Fast filter value for Active Directory accounts.
/// </summary>
public enum ADStatus
{
    No,
    Yes
}
