using GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService;
using StackExchange.Redis;

namespace GalmeRo.BusinessLogic.Services.ClientInfoService;

/// <summary>
/// Stores host client info in Redis as JSON under keys of the form "HostInfoStorage:{hostId}", with
/// a long host id.
/// </summary>
public sealed class HostInfoClusterStorageService(IConnectionMultiplexer connectionMultiplexer) : GenericClientInfoClusterStorageService<long>(connectionMultiplexer, "HostInfoStorage"), IHostInfoStorageService;
