/*
 * Contract for a finished-tasks stripe widget. GetTaskListAsync supplies the selectable tasks as a
 * parameter list, and GetFinishedTasksStatDataAsync returns monitoring items for one task id over
 * a date period.
 */
using Microsoft.Extensions.Localization;
using GalmeRo.Common.Models.BlazorModels;
using GalmeRo.Common.ViewModels.BlazorComponents;

namespace GalmeRo.Common.Services.Abstractions.BlazorWidgetServices;

public interface IFinishedTasksStripeWidgetService
{
    public IStringLocalizer Localizer { get; set; }
    Task<IEnumerable<MonitoringDataItem>> GetFinishedTasksStatDataAsync(DatePeriod period, long taskId, CancellationToken cancellationToken);
    Task<ParameterList> GetTaskListAsync(CancellationToken cancellationToken);
}
