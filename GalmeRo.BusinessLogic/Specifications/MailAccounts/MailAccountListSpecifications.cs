/*
 * Matches mail accounts whose name contains the search term, ignoring case. Both the name and the
 * term are lowered, and the term is wrapped in % for a LIKE test through EF.Functions.Like.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.ViewModels.Lists;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications.MailAccounts;

public sealed class MailAccountListSpecifications(string searchTerm) : FilterSpecification<MailAccountModel>
{
    private readonly string _searchTerm = searchTerm;

    public override Expression<Func<MailAccountModel, bool>> ToExpression()
    {
        var likePattern = $"%{_searchTerm.ToLower()}%";

        return
            item => EF.Functions.Like(item.Name.ToLower(), likePattern);
    }
}
