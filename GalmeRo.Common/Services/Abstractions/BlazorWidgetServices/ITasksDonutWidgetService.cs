/*
 * Contract for fetching the current state of tasks for a donut widget as monitoring items, with a
 * settable localizer alongside the query.
 */
using Microsoft.Extensions.Localization;
using GalmeRo.Common.ViewModels.BlazorComponents;

namespace GalmeRo.Common.Services.Abstractions.BlazorWidgetServices;

public interface ITasksDonutWidgetService
{
    public IStringLocalizer Localizer { get; set; }
    Task<IEnumerable<MonitoringDataItem>> GetTasksCurrentStateDataAsync(CancellationToken cancellationToken);
}
