/*
 * Positional record pairing a LifeState with an optional task id, returned by GetStateAsync.
 */
using EVVIVIO.RPA.Contracts.SignalR.Constant;

namespace EVVIVIO.RPA.Contracts.SignalR.Model;

public record StateModel(LifeState State, int? TaskId);
