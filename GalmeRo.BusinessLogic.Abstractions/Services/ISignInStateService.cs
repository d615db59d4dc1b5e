/*
 * Records logins and logouts by user id and returns the registered user ids as a read-only list.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface ISignInStateService
    {
        ValueTask RegisterLogin(string userId);
        ValueTask RegisterLogout(string userId);
        ValueTask<IReadOnlyList<string>> GetAllLoginUsers();
    }
}
