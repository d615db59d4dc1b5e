/*
 * Matches scheduler rows whose work definition name, workflow schema name, schedule definition
 * name or access group name contains the search term, using EF Core LIKE calls that are translated
 * into the query.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Models.CustomQueryModels;
using Microsoft.EntityFrameworkCore;

namespace GalmeRo.BusinessLogic.Specifications.Schedulers;

public sealed class SchedulerListSearchTermFilterSpecification : FilterSpecification<SchedulerCustomQueryResultItem>
{
    private readonly string _searchTerm;

    public SchedulerListSearchTermFilterSpecification(string searchTerm)
    {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<SchedulerCustomQueryResultItem, bool>> ToExpression()
    {
        // The term is wrapped in % for a substring match, e.g. "night" gives "%night%". The
        // nullable names and the AccessGroup reference are checked before their LIKE, while
        // ScheduleDefinition.Name is used directly.
        var likeExpression = $"%{_searchTerm}%";
        return
            schedulerItem =>
                (schedulerItem.WorkDefinitionName != null && EF.Functions.Like(schedulerItem.WorkDefinitionName, likeExpression)) ||
                (schedulerItem.WorkflowSchemaName != null && EF.Functions.Like(schedulerItem.WorkflowSchemaName, likeExpression)) ||
                EF.Functions.Like(schedulerItem.ScheduleDefinition.Name, likeExpression) ||
                (schedulerItem.AccessGroup != null && EF.Functions.Like(schedulerItem.AccessGroup.Name, likeExpression));
    }
}
