/*
 * Builds the admin list predicate by starting from an empty specification and AND-ing one
 * specification per criterion present in an AdminListFilter. The criteria are the search term,
 * then fast filters for roles, group, user status and AD status. Each specification class stores
 * the single value it was given and returns an expression over AdminListItem. ToExpression on the
 * filter only converts the combined specification. An absent criterion adds nothing.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels;

namespace GalmeRo.BusinessLogic.Specifications
{
    public static class AdminListFilterExtensions
    {
        public static Expression<Func<AdminListItem, bool>> ToExpression(this AdminListFilter filter) =>
            filter.ToSpecifications().ToExpression();

        public static FilterSpecification<AdminListItem> ToSpecifications(this AdminListFilter filter)
        {
            // Starting from the empty specification lets every criterion be chained with And
            // without treating the first one specially. When no criterion is present, this empty
            // specification is returned as is.
            FilterSpecification<AdminListItem> spec = new EmptyFilterSpecification<AdminListItem>();

            if (!string.IsNullOrEmpty(filter.SearchTerm))
            {
                spec = spec.And(new AdminListSearchTermFilterSpecification(filter.SearchTerm));
            }

            if (filter.FastFilters.TryGetValue(FilterElements.UserRoles, out string userRolesRef))
                spec = spec.And(new AdminListUserRolesFilterSpecification(userRolesRef));

            if (filter.FastFilters.TryGetValue(FilterElements.UserGroups, out int userGroupRef))
                spec = spec.And(new AdminListUserGroupFilterSpecification(userGroupRef));

            if (filter.FastFilters.TryGetValue(FilterElements.UserStatus, out UserStatus userStatus))
                spec = spec.And(new AdminListUserStatusFilterSpecification(userStatus));

            if (filter.FastFilters.TryGetValue(FilterElements.ADStatus, out ADStatus status))
                spec = spec.And(new AdminListADFilterSpecification(status));

            return spec;
        }
    }

    /// <summary>
    /// Matches an admin when any of six text fields (name, email, employee id, employee name,
    /// department id, department name) contains the term, ignoring case under the current culture.
    /// Null fields are skipped instead of being dereferenced.
    /// </summary>
    public sealed class AdminListSearchTermFilterSpecification : FilterSpecification<AdminListItem>
    {
        private readonly string _searchTerm;
        /// <summary>
        /// Specification for search term in the list of admins.
        /// </summary>
        /// <param name="searchTerm">The term for searching.</param>
        public AdminListSearchTermFilterSpecification(string searchTerm)
        {
            _searchTerm = searchTerm;
        }
		
		/// <summary>
        /// Convert specification to the Expression object.
        /// </summary>
        public override Expression<Func<AdminListItem, bool>> ToExpression() =>
            adminItem => (adminItem.Name != null && adminItem.Name.Contains(_searchTerm, StringComparison.CurrentCultureIgnoreCase))
                         || (adminItem.Email != null && adminItem.Email.Contains(_searchTerm, StringComparison.CurrentCultureIgnoreCase))
                         || (adminItem.EmployeeId != null && adminItem.EmployeeId.Contains(_searchTerm, StringComparison.CurrentCultureIgnoreCase))
                         || (adminItem.EmployeeFullName != null && adminItem.EmployeeFullName.Contains(_searchTerm, StringComparison.CurrentCultureIgnoreCase))
                         || (adminItem.DepartmentId != null && adminItem.DepartmentId.Contains(_searchTerm, StringComparison.CurrentCultureIgnoreCase))
                         || (adminItem.DepartmentName != null && adminItem.DepartmentName.Contains(_searchTerm, StringComparison.CurrentCultureIgnoreCase));
    }

    /// <summary>
    /// Compares the Status text with the enum member's name, so UserStatus.Blocked matches rows
    /// whose Status is "Blocked".
    /// </summary>
    public sealed class AdminListUserStatusFilterSpecification : FilterSpecification<AdminListItem>
    {
        private readonly UserStatus _userStatus;
        /// <summary>
        /// Specification for searching users with selected status.
        /// </summary>
        /// <param name="userStatus">The user status.</param>
        public AdminListUserStatusFilterSpecification(UserStatus userStatus)
        {
            _userStatus = userStatus;
        }
		
		/// <summary>
        /// Convert specification to the Expression object.
        /// </summary>
        public override Expression<Func<AdminListItem, bool>> ToExpression() =>
            item => item.Status == _userStatus.ToString();
    }

    /// <summary>
    /// Matches admins with at least one group whose Id equals the stored number; an admin with no
    /// groups never matches.
    /// </summary>
    public sealed class AdminListUserGroupFilterSpecification : FilterSpecification<AdminListItem>
    {
        private readonly int _userGroup;
        public AdminListUserGroupFilterSpecification(int userGroup) =>
            _userGroup = userGroup;

        public override Expression<Func<AdminListItem, bool>> ToExpression() =>
            item => item.Groups.Any(x => x.Id == _userGroup);
    }

    /// <summary>
    /// Matches admins with at least one role whose Id string equals the stored value exactly.
    /// </summary>
    public sealed class AdminListUserRolesFilterSpecification : FilterSpecification<AdminListItem>
    {
        private readonly string _userRoles;
        public AdminListUserRolesFilterSpecification(string userRoles) =>
            _userRoles = userRoles;

        public override Expression<Func<AdminListItem, bool>> ToExpression() =>
            item => item.Roles.Any(x => x.Id == _userRoles);
    }

    public sealed class AdminListADFilterSpecification : FilterSpecification<AdminListItem>
    {
        private readonly ADStatus _status;
        public AdminListADFilterSpecification(ADStatus status) =>
            _status = status;

        public override Expression<Func<AdminListItem, bool>> ToExpression()
        {
            // Only ADStatus.Yes selects AD accounts; every other value of the enum selects rows
            // where AD is false.
            if (_status == ADStatus.Yes)
            {
                return item => item.AD == true;
            }
            else
            {
                return item => item.AD == false;
            }
        }
    }
}
