namespace GalmeRo.BusinessLogic.Abstractions.Auth;

/// <summary>
/// Интерфейс для отзыва токенов
/// </summary>
public interface ITokenRevocationService
{
    /// <summary>
    /// Отзывает refresh токен
    /// </summary>
    Task RevokeRefreshTokenAsync(string refreshToken, string reason, CancellationToken cancellationToken);

    /// <summary>
    /// Отзывает все токены пользователя
    /// </summary>
    Task RevokeAllUserTokensAsync(string userId, string reason, CancellationToken cancellationToken);
}
