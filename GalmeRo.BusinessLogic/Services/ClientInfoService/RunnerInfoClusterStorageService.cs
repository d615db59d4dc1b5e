using GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService;
using StackExchange.Redis;

namespace GalmeRo.BusinessLogic.Services.ClientInfoService;

/// <summary>
/// Stores runner client info in Redis as JSON under keys of the form
/// "RunnerInfoStorage:{runnerId}", with a string runner id.
/// </summary>
public sealed class RunnerInfoClusterStorageService(IConnectionMultiplexer connectionMultiplexer) : GenericClientInfoClusterStorageService<string>(connectionMultiplexer, "RunnerInfoStorage"), IRunnerInfoStorageService;
