/*
 * Contract returning TopTasksWidgetModel rows for a date period and a requested row count; unlike
 * its sibling widget contracts, it has no localizer.
 */
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels.BlazorComponents;

namespace GalmeRo.Common.Services.Abstractions.BlazorWidgetServices;

public interface ITopTasksWidgetService
{
    Task<IEnumerable<TopTasksWidgetModel>> GetTopTasksDataAsync(DatePeriod period, int topRowsCount, CancellationToken cancellationToken = default);
}
