/*
 * Builds one row of the robot license list from a query result item. It copies the license fields
 * and turns status, type and the free flag into text. It takes the work definition and user from
 * the item's last utilization, then resolves their names from the lookup lists passed in.
 * Attributes on each property set visibility, freezing, responsive priority and filter elements.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels.Lists;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalmeRo.Common.ViewModels
{
    [ColumnSettings(FilterElements.SearchTerm)]
    public sealed class RobotListItem
    {
        public RobotListItem()
        {

        }

        /// <summary>
        /// workDefinitions and aspNetUsers are searched only when a matching id was found, so they
        /// must not be null in that case.
        /// </summary>
        public RobotListItem(RobotLicenseCustomQueryResultItem item, List<WorkDefinition> workDefinitions, List<AspNetUserCustomQueryResultItem> aspNetUsers)
        {
            Id = item.Id;
            LicenseFile = item.LicenseFile;
            LicenseUID = item.LicenseUid;
            // Takes the calendar date, converts that midnight to UTC and takes the date again.
            // Unless Kind is Utc, a local 5 March in a zone ahead of UTC becomes 4 March. The same
            // applies to ExpirationDateEnd.
            ExpirationDateStart = item.ExpirationDateStart.Date.ToUniversalTime().Date;
            ExpirationDateEnd = item.ExpirationDateEnd.Date.ToUniversalTime().Date;
            licenseHash = item.LicenseHash;
            Name = item.Name;
            LicenseStatus = item.LicenseStatus.ToString();
            LicenseType = item.LicenseType.ToString();
            IsFree = item.IsFree ? "Free" : "Locked";

            AccessGroup = item.AccessGroup is null
                ? null
                : new AccessGroupInfo(item.AccessGroup.Id, item.AccessGroup.Name);

            // A free license gets an empty WorkDefinitionId. Otherwise the id comes from the last
            // utilization, and a missing list, a missing last entry or an empty id all fall back
            // to empty. So WorkDefinitionId is never null after this block.
            if (item.IsFree)
            {
                WorkDefinitionId = string.Empty;
            }
            else
            {
                WorkDefinitionId = item.LicenseUtilizations is null 
                    ? null 
                    : item.LicenseUtilizations.LastOrDefault() is null 
                        ? null
                        : item.LicenseUtilizations.LastOrDefault().WorkDefinitionId.ToString();

                if (string.IsNullOrEmpty(WorkDefinitionId))
                {
                    WorkDefinitionId = string.Empty;
                }
            }

            // Matches the task by comparing ids as strings; no match gives an empty name.
            TaskName = string.IsNullOrEmpty(WorkDefinitionId) 
                ? string.Empty 
                : workDefinitions.Find(x => x.Id.ToString() == WorkDefinitionId)?.Name ?? string.Empty;

            // The user id is read from the last utilization even for a free license, so
            // UtilizationUserName can be filled while TaskName is empty.
            UtilizationUserId = item.LicenseUtilizations?.Count > 0
                      ? item.LicenseUtilizations.LastOrDefault()?.UtilizationUserId ?? string.Empty
                      : string.Empty;

            // A user id with no match in aspNetUsers leaves UtilizationUserName null rather than
            // empty.
            UtilizationUserName = (!string.IsNullOrEmpty(UtilizationUserId)) 
                ? aspNetUsers.Find(x => x.AspNetUserId == UtilizationUserId)?.AspNetUserName 
                : string.Empty;
        }

        [ColumnDefinition(Visible = false)]
        public long Id { get; set; }

        [ColumnDefinition(Visible = false)]
        public string LicenseFile { get; set; }

        [ColumnDefinition]
        [ColumnSettings(match: true)]
        public string LicenseUID { get; set; }

        [ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenFirst)]
        [ColumnSettings(match: false, hidden: false)]
        public DateTime ExpirationDateStart { get; set; }

        [ColumnDefinition]
        [ColumnSettings(match: false, hidden: false)]
        public DateTime ExpirationDateEnd { get; set; }

        [ColumnDefinition(Visible = false)]
        [ColumnSettings(match: true, hidden: true)]
        public string licenseHash { get; set; }

        [ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenSecond)]
        [ColumnSettings(match: false, hidden: false)]
        public string Name { get; set; }

        [ColumnDefinition]
        [ColumnSettings(FilterElements.LicenseStatus)]
        public string LicenseStatus { get; set; }

        [ColumnDefinition]
        [ColumnSettings(FilterElements.LicenseTypes)]
        public string LicenseType { get; set; }

        [ColumnDefinition]
        [ColumnSettings(FilterElements.IsFree)]
        public string IsFree { get; set; }

        [ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenSecond)]
        [ColumnSettings(FilterElements.AccessGroup)]
        public AccessGroupInfo AccessGroup { get; set; }

        /// <summary>
        /// Frozen column with a fixed width of 95 and header sorting off.
        /// </summary>
        [ColumnDefinition(Frozen = true, Width = 95, MinWidth = 95, HeaderSort = false)]
        [ColumnSettings(match: true, hidden: true)]
        public string ServiceField { get; set; }

        [ColumnDefinition(Visible = false)]
        public string WorkDefinitionId { get; set; }

        [ColumnDefinition(Visible = false)]
        public string TaskName { get; set; }

        [ColumnDefinition(Visible = false)]
        public string UtilizationUserName { get; set; }

        [ColumnDefinition(Visible = false)]
        public string UtilizationUserId { get; set; }
    }
}
