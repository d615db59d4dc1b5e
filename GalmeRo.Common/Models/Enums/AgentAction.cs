namespace GalmeRo.Common.Models.Enums;

/// <summary>
/// Action last requested for an agent. Reconnecting is 3, as AgentFacadeCustomDataQuery reads it.
/// </summary>
public enum AgentAction
{
    None = 0,
    Start = 1,
    Stop = 2,
    Reconnecting = 3
}
