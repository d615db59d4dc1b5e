namespace GalmeRo.BusinessLogic.Abstractions.Auth;

/// <summary>
/// Данные для обмена кода авторизации на токены
/// </summary>
public sealed class TokenExchangeData
{
    /// <summary>
    /// Access token в формате JWT
    /// </summary>
    public required string AccessToken { get; init; }

    /// <summary>
    /// Время жизни access token в секундах
    /// </summary>
    public required int ExpiresIn { get; init; }

    /// <summary>
    /// Refresh token для получения нового access token
    /// </summary>
    public required string RefreshToken { get; init; }

    /// <summary>
    /// Время жизни refresh token в секундах
    /// </summary>
    public required int RefreshExpiresIn { get; init; }
}
