namespace GalmeRo.BusinessLogic.Abstractions.PollingLocks;

/// <summary>
/// Name of the master lock that serializes the polling of background processes.
/// </summary>
public static class BackgroundProcessServicePollingLock
{
    public const string Instance = nameof(BackgroundProcessServicePollingLock);
}
