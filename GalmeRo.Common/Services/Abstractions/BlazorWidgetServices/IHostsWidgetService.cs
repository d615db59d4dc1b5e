/*
 * Contract for a hosts widget. It returns two single monitoring items, one for connected hosts and
 * one for connected agents, and each has its own async call for the matching total count.
 */
using Microsoft.Extensions.Localization;
using GalmeRo.Common.ViewModels.BlazorComponents;

namespace GalmeRo.Common.Services.Abstractions.BlazorWidgetServices;

public interface IHostsWidgetService
{
    public IStringLocalizer Localizer { get; set; }
    Task<MonitoringDataItem> GetHostsInfoConnectedData(CancellationToken cancellationToken);
    Task<int> GetHostsInfoTotalCount(CancellationToken cancellationToken);
    Task<MonitoringDataItem> GetHostsInfoConnectedAgentsData(CancellationToken cancellationToken);
    Task<int> GetHostsInfoTotalAgentsCount(CancellationToken cancellationToken);
}
