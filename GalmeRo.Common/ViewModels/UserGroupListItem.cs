/*
 * Builds a user-group grid row from a UserGroupListItemModel. The constructor resolves member and
 * admin ids into display strings through a caller-supplied dictionary. The column attributes show
 * names, description, directory flag, users and dates, and keep the id, admins and the
 * private-items flag hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels
{
    /// <summary>
    /// The class-level settings register the search-term fast filter for this grid.
    /// </summary>
    [ColumnSettings(visible: false, toggeable: false, FastFilter = FilterElements.SearchTerm)]
    public class UserGroupListItem
    {
        [ColumnDefinition(Visible = false)] public long Id { get; set; }
        [ColumnDefinition(Frozen = true), ColumnSettings(true, false)] public string Name { get; set; }
        [ColumnDefinition, ColumnSettings(true, false)] public string Description { get; set; }
        [ColumnDefinition, ColumnSettings(true, false)] public bool IsActiveDirectoryGroup { get; set; }
        [ColumnDefinition(HeaderSort = false), ColumnSettings(visible: true, columnReadonly: true)]
        public List<string> Users { get; set; }
        [ColumnDefinition(Visible = false), ColumnSettings(visible: false, columnReadonly: false)]
        public List<string> Admins { get; set; }
        [ColumnDefinition(Visible = false), ColumnSettings(visible: false, columnReadonly: false)]
        public bool UsePrivateItems { get; set; }
        [ColumnDefinition(HeaderSort = true)] public DateTime CreatedOn { get; set; }
        [ColumnDefinition(HeaderSort = true)] public DateTime? ModifiedOn { get; set; }

        [ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true),
         ColumnSettings(visible: true, columnReadonly: true)]
        public string ServiceField { get; set; }

        /// <summary>
        /// The users dictionary and both id sequences must be non-null; LINQ throws on a null
        /// source. Each id sequence is enumerated once, here.
        /// </summary>
        public UserGroupListItem(UserGroupListItemModel model, IReadOnlyDictionary<string, string> users)
        {
            Id = model.Id;
            Name = model.Name;
            Description = model.Description;
            IsActiveDirectoryGroup = model.IsActiveDirectoryGroup;
            // Ids missing from the dictionary are dropped without error. The order follows
            // UserIds, and a repeated id gives a repeated entry. For example, UserIds [a, b, c]
            // with users {a: "N1", c: "N3"} gives ["N1", "N3"].
            Users = model.UserIds.Where(users.ContainsKey).Select(p => users[p]).ToList();
            // Admin ids are resolved the same way, into a column that is hidden in the grid.
            Admins = model.AdminsIds.Where(users.ContainsKey).Select(p => users[p]).ToList();
            UsePrivateItems = model.UsePrivateItems;
            CreatedOn = model.CreatedOn;
            ModifiedOn = model.ModifiedOn;
        }

        public UserGroupListItem()
        {
        }
    }

    public class UserGroupListItemModel
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActiveDirectoryGroup { get; set; }
        public IEnumerable<string> UserIds { get; set; }
        public IEnumerable<string> AdminsIds { get; set; }
        public bool UsePrivateItems { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
    }
}
