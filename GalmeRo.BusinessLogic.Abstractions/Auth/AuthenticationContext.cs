/*
 * Carries one login attempt's login, password, remember-me flag, client IP and user agent. The
 * PrintMembers override controls what the record's ToString prints.
 */
using System.Linq;
using System.Text;

namespace GalmeRo.BusinessLogic.Abstractions.Auth;

public record AuthenticationContext(
    string Login,
    string Password,
    bool RememberMe,
    string Ip,
    string UserAgent = "")
{
    protected virtual bool PrintMembers(StringBuilder builder)
    {
        builder.Append("Login = ");
        builder.Append(Login);
        // The real password is replaced by *** in ToString output.
        builder.Append(", Password = ***");
        builder.Append(", RememberMe = ");
        builder.Append(RememberMe.ToString());
        builder.Append(", Ip = ");
        builder.Append(Ip);
        builder.Append(", UserAgent = ");
        builder.Append(UserAgent);
        return true;
    }
}
