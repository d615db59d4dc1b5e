/*
 * Lists identity users, each joined to any matching employee card, as rows carrying account and
 * employee fields. The base class secures the result for the current user when Query is called.
 */
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using System.Linq;
using Microsoft.FeatureManagement;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal class AspNetUserCustomDataQuery : CustomDataQueryBase<AspNetUserCustomQueryResultItem>
{
    public AspNetUserCustomDataQuery(IFeatureManager featureManager) : base(featureManager)
    { }
    /// <summary>
    /// GroupJoin followed by SelectMany over DefaultIfEmpty forms a left outer join on UserId to
    /// IdentityUserId. A user with no card still yields one row, with empty department and employee
    /// fields. A user with two cards yields two rows. LockoutEnabled true is shown as "Active" and
    /// false as "Blocked".
    /// </summary>
    protected override IQueryable<AspNetUserCustomQueryResultItem> QueryInternal() => _dbContext
        .Set<AspUserViewModel>()
        .GroupJoin(
            _dbContext.Set<EmployeeCard>(),
            userViewModel => userViewModel.UserId,
            employeeCard => employeeCard.IdentityUserId,
            (userViewModel, joinGroup) => new { userViewModel, joinGroup })
        .SelectMany(
            h => h.joinGroup.DefaultIfEmpty(),
            (h, employeeCard) => new AspNetUserCustomQueryResultItem
            {
                AspNetUserId = h.userViewModel.UserId,
                AspNetUserEmail = h.userViewModel.Email,
                AspNetUserLockoutEnabled = h.userViewModel.LockoutEnabled ? "Active" : "Blocked",
                AspNetUserName = h.userViewModel.UserName,
                DepartmentId = employeeCard.DepartmentId,
                DepartmentName = employeeCard.DepartmentName,
                EmployeeFullName = employeeCard.EmployeeFullName,
                EmployeeId = employeeCard.EmployeeId,
                LockoutEnd = h.userViewModel.LockoutEnd
            });
}
