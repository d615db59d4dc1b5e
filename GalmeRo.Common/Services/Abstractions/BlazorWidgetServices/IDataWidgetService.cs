/*
 * Contract for a queue statistics widget. GetQueuesListAsync supplies the selectable queues as a
 * parameter list, and GetQueuesStatDataAsync returns monitoring items for one queue id over a date
 * period.
 */
using Microsoft.Extensions.Localization;
using GalmeRo.Common.Models.BlazorModels;
using GalmeRo.Common.ViewModels.BlazorComponents;

namespace GalmeRo.Common.Services.Abstractions.BlazorWidgetServices;

public interface IDataWidgetService
{
    public IStringLocalizer Localizer { get; set; }
    Task<IEnumerable<MonitoringDataItem>> GetQueuesStatDataAsync(DatePeriod period, long queueId, CancellationToken cancellationToken);
    Task<ParameterList> GetQueuesListAsync(CancellationToken cancellationToken);
}
