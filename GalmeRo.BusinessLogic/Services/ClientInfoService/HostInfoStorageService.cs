using GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService;

namespace GalmeRo.BusinessLogic.Services.ClientInfoService;

/// <summary>
/// Keeps host client info in process memory, keyed by a long host id.
/// </summary>
public sealed class HostInfoStorageService() : GenericClientInfoStorageService<long>(), IHostInfoStorageService;
