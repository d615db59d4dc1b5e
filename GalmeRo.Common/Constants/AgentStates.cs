/*
 * Groups agent states into named sets. Each property returns a new array on every access. The sets
 * overlap: Reserved is in both BusyStates and DisconnectedStates.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.Constants;

public static class AgentStates
{
    public static AgentState[] ConnectedStates => [AgentState.Connected, AgentState.Working];

    public static AgentState[] BusyStates => [AgentState.Reserved, AgentState.Working];

    public static AgentState[] FailedStates => [AgentState.Failed];

    public static AgentState[] DisconnectedStates => [AgentState.None, AgentState.Reserved];
}
