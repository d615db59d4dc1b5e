/*
 * Keeps signed-in user ids as fields of one Redis hash, so every process using the same Redis
 * database sees the same list. Login sets a field, logout deletes it, and listing reads the whole
 * hash.
 */
using GalmeRo.BusinessLogic.Abstractions.Services;
using StackExchange.Redis;

namespace GalmeRo.BusinessLogic.Services.SignInState;

public class SignInStateRedisService : ISignInStateService
{
    private static readonly string _signInStateKey = "signin-state";

    private readonly IDatabaseAsync _redis;

    public SignInStateRedisService(IConnectionMultiplexer connectionMultiplexer)
    {
        _redis = connectionMultiplexer.GetDatabase();
    }

    public async ValueTask<IReadOnlyList<string>> GetAllLoginUsers()
    {
        var entities = await _redis.HashGetAllAsync(_signInStateKey);

        var userIds = new List<string>();
        // Only the field names are returned; the stored true values are never read.
        userIds.AddRange(entities.Select(e => e.Name.ToString()));

        return userIds;
    }

    public async ValueTask RegisterLogin(string userId)
    {
        await _redis.HashSetAsync(_signInStateKey, userId, true);
    }

    public async ValueTask RegisterLogout(string userId)
    {
        // Deleting a field that is not present changes nothing, so a repeated logout does nothing.
        await _redis.HashDeleteAsync(_signInStateKey, userId);
    }
}
