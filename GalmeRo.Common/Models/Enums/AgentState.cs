namespace GalmeRo.Common.Models.Enums;

/// <summary>
/// Connected and Working are 2 and 3, the states the ConnectedAgentsView counts.
/// </summary>
public enum AgentState
{
    None = 0,
    Reserved = 1,
    Connected = 2,
    Working = 3,
    Failed = 4
}
