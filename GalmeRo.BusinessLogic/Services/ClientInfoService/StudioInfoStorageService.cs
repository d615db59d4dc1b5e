using GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService;

namespace GalmeRo.BusinessLogic.Services.ClientInfoService;

/// <summary>
/// Keeps studio client info in process memory, keyed by a string studio id.
/// </summary>
public sealed class StudioInfoStorageService() : GenericClientInfoStorageService<string>(), IStudioInfoStorageService;
