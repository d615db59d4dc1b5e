using System;
using System.Collections.Generic;

namespace GalmeRo.Common.ViewModels
{
    /// <summary>
    /// An immutable user row: Id, UserName and IsActive are positional, and the other details are
    /// init-only. The role and group lists start empty unless an initializer assigns them.
    /// </summary>
    public sealed record UserListItem(Guid Id, string UserName, bool IsActive)
    {
        public string UserFullName { get; init; }
        public string Email { get; init; }
        public DateTime? LastLoginTime { get; init; }
        public string LastLoginIp { get; init; }
        public DateTime? LastPasswordChangeTime { get; init; }
        public List<string> UserRoleNames { get; init; } = new();
        public List<string> UserGroupNames { get; init; } = new();
    }
}
