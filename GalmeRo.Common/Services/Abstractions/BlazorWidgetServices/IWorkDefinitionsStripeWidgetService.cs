/*
 * Contract for a work-definitions stripe widget. GetWorkDefinitionListAsync supplies the
 * selectable definitions as a parameter list, and GetWorkDefinitionsStatDataAsync returns
 * monitoring items for a period and the id passed as taskId.
 */
using Microsoft.Extensions.Localization;
using GalmeRo.Common.Models.BlazorModels;
using GalmeRo.Common.ViewModels.BlazorComponents;

namespace GalmeRo.Common.Services.Abstractions.BlazorWidgetServices;

public interface IWorkDefinitionsStripeWidgetService
{
    public IStringLocalizer Localizer { get; set; }
    Task<IEnumerable<MonitoringDataItem>> GetWorkDefinitionsStatDataAsync(DatePeriod period, long taskId, CancellationToken cancellationToken);
    Task<ParameterList> GetWorkDefinitionListAsync(CancellationToken cancellationToken);
}
