/*
 * Flat result row for a custom user query, joining an identity account with an employee and a
 * department.
 */
using System;

namespace GalmeRo.Common.Models.CustomQueryModels;

public class AspNetUserCustomQueryResultItem
{
    public string AspNetUserId { get; set; }
    public string AspNetUserName { get; set; }
    public string AspNetUserEmail { get; set; }
    /// <summary>
    /// The lockout flag is typed as a string here, unlike LockoutEnd.
    /// </summary>
    public string AspNetUserLockoutEnabled { get; set; }
    public string EmployeeId { get; set; }
    public string EmployeeFullName { get; set; }
    public string DepartmentName { get; set; }
    public string DepartmentId { get; set; }
    public DateTimeOffset? LockoutEnd { get; set; }
}
