/*
 * Matches mail account models whose access group id equals the group id captured at construction.
 * ToExpression returns that comparison as an expression tree.
 */
using GalmeRo.Common.ViewModels.Lists;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications.MailAccounts;

public sealed class MailAccountListAccessGroupFilterSpecification(long groupId) : 
    FilterSpecification<MailAccountModel>
{
    private readonly long _groupId = groupId;

    public override Expression<Func<MailAccountModel, bool>> ToExpression()
    {
        return item => item.AccessGroupId == _groupId;
    }
}
