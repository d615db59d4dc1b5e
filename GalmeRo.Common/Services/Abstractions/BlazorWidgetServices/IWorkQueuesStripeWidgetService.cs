/*
 * Contract for a work-queues stripe widget. GetWorkQueueListAsync supplies the selectable queues
 * as a parameter list, and GetWorkQueuesStatDataAsync returns monitoring items for a period and
 * queue id, with a flag for links in the legend.
 */
using Microsoft.Extensions.Localization;
using GalmeRo.Common.Models.BlazorModels;
using GalmeRo.Common.ViewModels.BlazorComponents;

namespace GalmeRo.Common.Services.Abstractions.BlazorWidgetServices;

public interface IWorkQueuesStripeWidgetService
{
    public IStringLocalizer Localizer { get; set; }
    Task<IEnumerable<MonitoringDataItem>> GetWorkQueuesStatDataAsync(DatePeriod period, long workQueueId, bool showLinkInLegend, CancellationToken cancellationToken);
    Task<ParameterList> GetWorkQueueListAsync(CancellationToken cancellationToken);
}
