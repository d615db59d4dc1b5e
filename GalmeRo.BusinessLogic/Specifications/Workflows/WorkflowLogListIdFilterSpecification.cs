/*
 * Keeps only workflow log rows whose Id equals the long id given at construction.
 */
using System.Linq.Expressions;
using GalmeRo.Workflows.Core.Data.CustomQueries;

namespace GalmeRo.BusinessLogic.Specifications.Workflows;

public sealed class WorkflowLogListIdFilterSpecification : FilterSpecification<WorkflowLogCustomQueryResultItem>
{
    private readonly long _id;

    public WorkflowLogListIdFilterSpecification(long id)
    {
        _id = id;
    }

    public override Expression<Func<WorkflowLogCustomQueryResultItem, bool>> ToExpression()
    {
        return item => item.Id == _id;
    }
}
