/*
 * Builds the combined predicate for the mail account list. ToSpecifications starts from an empty
 * specification and uses And to add a name search when a search term is given. It also adds an
 * access group match when the AccessGroup fast filter has a value. ToExpression turns the result
 * into one expression tree.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using System.Linq.Expressions;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Specifications.MailAccounts;

public static class MailAccountListFilterExtensions
{
    public static Expression<Func<MailAccountModel, bool>> ToExpression(this MailAccountListFilter filter)
    {
        return filter.ToSpecifications().ToExpression();
    }

    public static FilterSpecification<MailAccountModel> ToSpecifications(this MailAccountListFilter filter)
    {
        FilterSpecification<MailAccountModel> filterExpression = new EmptyFilterSpecification<MailAccountModel>();

        if (!string.IsNullOrEmpty(filter.SearchTerm))
        {
            filterExpression = filterExpression.And(new MailAccountListSpecifications(filter.SearchTerm));
        }

        // The group id is read as an int and widened to the long that the access group
        // specification takes.
        if (filter.FastFilters.TryGetValue(FilterElements.AccessGroup, out int groupId))
        {
            filterExpression = filterExpression.And(new MailAccountListAccessGroupFilterSpecification(groupId));
        }

        return filterExpression;
    }
}
