// Stand-in for the Novell.Directory.Ldap.NETStandard package (LDAP client), which no registry here serves.
// Only the member GalmeRo.Infrastructure UserAuth/LdapProvider sets: whether referrals are followed.

namespace Novell.Directory.Ldap;

public class LdapConstraints
{
    public bool ReferralFollowing { get; set; }
}

public class LdapSearchConstraints : LdapConstraints
{
}
