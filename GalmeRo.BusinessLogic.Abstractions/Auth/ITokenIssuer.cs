namespace GalmeRo.BusinessLogic.Abstractions.Auth;

/// <summary>
/// Интерфейс для выпуска и валидации JWT токенов
/// </summary>
public interface ITokenIssuer
{
    /// <summary>
    /// Обменивает одноразовый код авторизации на JWT и refresh токены
    /// </summary>
    Task<TokenExchangeResult> ExchangeAuthorizationCodeAsync(string code, CancellationToken cancellationToken);

    /// <summary>
    /// Обновляет JWT и refresh токены, используя refresh токен (с ротацией)
    /// </summary>
    Task<TokenExchangeResult> RefreshTokensAsync(string refreshToken, CancellationToken cancellationToken);

    /// <summary>
    /// Генерирует JWT и refresh токены для указанного пользователя
    /// </summary>
    /// <param name="userId">Идентификатор пользователя</param>
    /// <param name="cancellationToken">Токен отмены</param>
    /// <returns>Сгенерированные токены</returns>
    Task<TokenExchangeResult> GenerateTokensAsync(string userId, CancellationToken cancellationToken);
}
