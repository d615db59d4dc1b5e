using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using System;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications.AdminHistories;

/// <summary>
/// Filter users by status.
/// </summary>
public sealed class AdminHistoryListUserStatusFilterSpecification : FilterSpecification<AdminHistory> {
    private readonly UserStatus _userStatus;

    /// <summary>
    /// Initializes a new instance of the <see cref="AdminHistoryListUserStatusFilterSpecification"/> class.
    /// </summary>
    /// <param name="userStatus">The user status.</param>
    public AdminHistoryListUserStatusFilterSpecification(UserStatus userStatus) {
        _userStatus = userStatus;
    }

    /// <summary>
    /// Converts the specification to an Expression&lt;Func&lt;User, bool&gt;&gt;.
    /// </summary>
    public override Expression<Func<AdminHistory, bool>> ToExpression() {
        return item => item.Status == ((int)_userStatus == (int)UserStatus.Active);
    }
}
