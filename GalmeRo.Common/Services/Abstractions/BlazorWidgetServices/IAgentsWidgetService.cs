/*
 * Contract for fetching the current state of agents as a sequence of monitoring items, with a
 * settable localizer alongside the query.
 */
using Microsoft.Extensions.Localization;
using GalmeRo.Common.ViewModels.BlazorComponents;

namespace GalmeRo.Common.Services.Abstractions.BlazorWidgetServices;

public interface IAgentsWidgetService
{
    public IStringLocalizer Localizer { get; set; }
    Task<IEnumerable<MonitoringDataItem>> GetAgentsCurrentStateDataAsync(CancellationToken cancellationToken);
}
