/*
 * User account record with a GUID string Id, user name and email in plain and normalized form,
 * password hash, security and concurrency stamps, phone, two-factor and lockout fields. Only
 * UserName carries the list-column attributes.
 */
using System;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.ViewModels;

namespace GalmeRo.Common.UserAuth
{
    public class MasterAppUser
    {
        /// <summary>
        /// Each new instance gets its own GUID string, and a later assignment from stored data
        /// replaces it.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString();

        [ColumnDefinition(Frozen = true), ColumnSettings(true, false)]
        public string UserName { get; set; }
        
        public string NormalizedUserName { get; set; }
        
        public string Email { get; set; }
        
        public string NormalizedEmail { get; set; }
        
        public bool EmailConfirmed { get; set; }
        public string PasswordHash { get; set; }
        public string SecurityStamp { get; set; }
        
        public string ConcurrencyStamp { get; set; }
        
        public string PhoneNumber { get; set; }
        public bool PhoneNumberConfirmed { get; set; }
        public bool TwoFactorEnabled { get; set; }
        public DateTimeOffset? LockoutEnd { get; set; }
        /// <summary>
        /// Because the setter is private, this flag starts false and changes only through Enable,
        /// which sets it true, and Block, which sets it false.
        /// </summary>
        public bool LockoutEnabled { get; private set; }
        public int AccessFailedCount { get; set; }

        public void Enable()
        {
            LockoutEnabled = true;
        }

        public void Block()
        {
            LockoutEnabled = false;
        }
    }
}
