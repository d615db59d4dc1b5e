/*
 * Records one past password hash for a user together with its date, linked to the user through
 * UserId.
 */
using GalmeRo.Common.UserAuth;
using System;

namespace GalmeRo.Infrastructure.UserAuth
{
    public class PasswordHistory
    {
        public string UserId { get; set; }
        public DateTime Date { get; set; }
        public string PasswordHash { get; set; }

        public virtual MasterAppUser User { get; set; }
    }
}
