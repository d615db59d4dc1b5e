/*
 * Reads up to topRowsCount TopTasksWidgetModel rows through the master database factory, under
 * SystemMasterUser.Create(), and returns them as a list.
 */
using BlazorWidgetServices_DIS = GalmeRo.Common.Services.Abstractions.BlazorWidgetServices;

using Microsoft.EntityFrameworkCore;

using GalmeRo.Common.Common;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels.BlazorComponents;

namespace GalmeRo.BusinessLogic.Services.BlazorMonitoringWidgetServices;
public class TopTasksWidgetService : BlazorWidgetServices_DIS.ITopTasksWidgetService
{
    private readonly IMasterDatabaseFactory _dbFactory;

    public TopTasksWidgetService(IMasterDatabaseFactory dbFactory)
        => _dbFactory = dbFactory;

    public async Task<IEnumerable<TopTasksWidgetModel>> GetTopTasksDataAsync(
        DatePeriod period,
        int topRowsCount,
        CancellationToken cancellationToken = default)
    {
        // ConfigureAwait(false) lets the continuation run without the captured synchronization
        // context; a topRowsCount of 0 yields an empty list.
        return await _dbFactory.QueryAsync<TopTasksWidgetModel>(async toptasks =>
            await toptasks
                .Take(topRowsCount)
                .ToListAsync(cancellationToken)
                .ConfigureAwait(false), null, SystemMasterUser.Create());
    }
}
