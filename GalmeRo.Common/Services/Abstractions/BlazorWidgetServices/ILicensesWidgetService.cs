/*
 * Contract for fetching the current state of licenses as a sequence of monitoring items, with a
 * settable localizer alongside the query.
 */
using Microsoft.Extensions.Localization;
using GalmeRo.Common.ViewModels.BlazorComponents;

namespace GalmeRo.Common.Services.Abstractions.BlazorWidgetServices;

public interface ILicensesWidgetService
{
    public IStringLocalizer Localizer { get; set; }
    Task<IEnumerable<MonitoringDataItem>> GetLicensesCurrentStateDataAsync(CancellationToken cancellationToken);
}
