/*
 * Keeps data queues of one access group by comparing AccessGroupId with the int id captured when
 * the specification was built.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Specifications.Processes;

public sealed class DataQueueListGroupFilterSpecification : FilterSpecification<DataQueue>
{
    private readonly int _groupId;

    public DataQueueListGroupFilterSpecification(int groupId)
    {
        _groupId = groupId;
    }

    public override Expression<Func<DataQueue, bool>> ToExpression()
    {
        return item => item.AccessGroupId == _groupId;
    }
}
