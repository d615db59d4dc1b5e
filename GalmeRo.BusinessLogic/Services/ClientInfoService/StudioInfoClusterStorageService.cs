using GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService;
using StackExchange.Redis;

namespace GalmeRo.BusinessLogic.Services.ClientInfoService;

/// <summary>
/// Stores studio client info in Redis as JSON under keys of the form
/// "StudioInfoStorage:{studioId}", with a string studio id.
/// </summary>
public sealed class StudioInfoClusterStorageService(IConnectionMultiplexer connectionMultiplexer)
    : GenericClientInfoClusterStorageService<string>(connectionMultiplexer, "StudioInfoStorage"), IStudioInfoStorageService;
