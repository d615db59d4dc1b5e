/*
 * Life states that StateModel reports: None, Idle or Working.
 */
namespace EVVIVIO.RPA.Contracts.SignalR.Constant;

public enum LifeState
{
    None,
    Idle,
    Working
}
