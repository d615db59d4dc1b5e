/*
 * Always returns an empty string for any mail account list filter.
 */
using GalmeRo.Common.Filters.Models.Filters;

namespace GalmeRo.BusinessLogic.Specifications.MailAccounts;

public static class MailAccountExpressionTextBuilder
{
    public static string GetCustomFilterString(MailAccountListFilter filter)
    {
        return string.Empty;
    }
}
