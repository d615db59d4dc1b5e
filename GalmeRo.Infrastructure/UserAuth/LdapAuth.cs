/*
 * Holds an LDAP sign-in result: a success flag, false by default, and a provider key.
 */
namespace GalmeRo.Infrastructure.UserAuth;

public class LdapAuth
{
    public bool Authenticated = false;
    public string ProviderKey = "";
}
