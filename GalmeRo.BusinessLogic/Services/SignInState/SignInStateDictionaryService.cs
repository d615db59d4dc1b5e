/*
 * Keeps the set of signed-in user ids in a concurrent dictionary inside this process, so the list
 * is not shared with other processes and is lost on restart.
 */
using GalmeRo.BusinessLogic.Abstractions.Services;
using System.Collections.Concurrent;

namespace GalmeRo.BusinessLogic.Services.SignInState;

public class SignInStateDictionaryService : ISignInStateService
{
    private readonly ConcurrentDictionary<string, bool> _signInState = new();
    
    public ValueTask<IReadOnlyList<string>> GetAllLoginUsers()
        => ValueTask.FromResult((IReadOnlyList<string>)_signInState.Keys.ToArray());

    public ValueTask RegisterLogin(string UserId)
    {
        // A repeated login keeps the existing value, so duplicate calls leave the entry unchanged.
        _signInState.AddOrUpdate(UserId, true, (_, value) => value);
        return ValueTask.CompletedTask;
    }

    public ValueTask RegisterLogout(string UserId)
    {
        _ = _signInState.Remove(UserId, out _);
        return ValueTask.CompletedTask;
    }
}
