using Master.Common;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using System;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications.AdminHistories;

/// <summary>
/// Extension methods for the <see cref="AdminHistoryListFilter"/> class.
/// </summary>
public static class AdminHistoryListFilterExtensions {
    /// <summary>
    /// Converts the <see cref="AdminHistoryListFilter"/> into and expression that can be used in EF Core queries.
    /// </summary>
    public static Expression<Func<AdminHistory, bool>> ToExpression(this AdminHistoryListFilter filter, IDateTimeProvider dateTimeProvider, int clientTimeZoneOffset) {
        return filter.ToSpecifications(dateTimeProvider, clientTimeZoneOffset).ToExpression();
    }

    /// <summary>
    /// Create expression specifications from the filter.
    /// </summary>
    public static FilterSpecification<AdminHistory> ToSpecifications(this AdminHistoryListFilter filter, IDateTimeProvider dateTimeProvider, int clientTimeZoneOffset) {
        FilterSpecification<AdminHistory> specification = new EmptyFilterSpecification<AdminHistory>();

        if (filter.FastFilters.TryGetValue(FilterElements.UserStatus, out UserStatus status)) {
            specification = specification.And(new AdminHistoryListUserStatusFilterSpecification(status));
        }

        return specification;
    }
}
