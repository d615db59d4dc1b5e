/*
 * Tracks background processes per action and their state changes.
 */
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalmeRo.Common.Services.Abstractions;

public interface IBackgroundProcessService 
{
    /// <summary>
    /// By default the process starts in state New with an empty user string.
    /// </summary>
    Task<BackgroundProcess> AddProcessAsync(BackgroundAction action, string settings, string user = "", BackgroundProcessState state = BackgroundProcessState.New);
    /// <summary>
    /// States are passed as params, so callers can list several or none.
    /// </summary>
    Task<bool> CheckStatesAsync(BackgroundAction action, params BackgroundProcessState[] states);
    Task<BackgroundProcess> GetNewProcessAsync(BackgroundAction action);
    Task<List<BackgroundProcess>> GetProcessesAsync(BackgroundAction action, params BackgroundProcessState[] states);
    Task ChangeProcessStateAsync(BackgroundProcess process, BackgroundProcessState newState);
}
