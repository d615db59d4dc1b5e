namespace GalmeRo.Common.Models.Enums;

/// <summary>
/// Fast filter value for active agents or schedulers.
/// </summary>
public enum Active
{
    Active
}
