namespace GalmeRo.BusinessLogic.Abstractions.Auth;

/// <summary>
/// Результат обмена кода авторизации на токены
/// </summary>
public sealed class TokenExchangeResult
{
    /// <summary>
    /// Признак успеха операции
    /// </summary>
    public bool IsSuccess { get; init; }

    /// <summary>
    /// Код ошибки OAuth согласно RFC 6749 Section 5.2
    /// Возможные значения: invalid_grant, expired_code, used_code
    /// </summary>
    public string? ErrorCode { get; init; }

    /// <summary>
    /// Описание ошибки для логирования
    /// </summary>
    public string? ErrorDescription { get; init; }

    /// <summary>
    /// Данные токенов (заполняется только при успехе)
    /// </summary>
    public TokenExchangeData? Data { get; init; }

    /// <summary>
    /// Фабрика для создания успешного результата
    /// </summary>
    public static TokenExchangeResult Success(TokenExchangeData data) =>
        new() { IsSuccess = true, Data = data };

    /// <summary>
    /// Фабрика для создания результата с ошибкой
    /// </summary>
    public static TokenExchangeResult Error(string errorCode, string errorDescription) =>
        new() { IsSuccess = false, ErrorCode = errorCode, ErrorDescription = errorDescription };

    /// <summary>
    /// Коды ошибок OAuth 2.0 / JWT токенов
    /// </summary>
    public static class ErrorCodes
    {
        /// <summary>
        /// Общая ошибка: неверный код / refresh токен
        /// </summary>
        public const string InvalidGrant = "invalid_grant";

        /// <summary>
        /// Код авторизации истек
        /// </summary>
        public const string ExpiredCode = "expired_code";

        /// <summary>
        /// Код авторизации уже был использован
        /// </summary>
        public const string UsedCode = "used_code";

        /// <summary>
        /// JWT токен невалиден
        /// </summary>
        public const string InvalidToken = "invalid_token";

        /// <summary>
        /// JWT токен истек, требуется обновить
        /// </summary>
        public const string ExpiredToken = "expired_token";

        /// <summary>
        /// Токен был отозван
        /// </summary>
        public const string RevokedToken = "revoked_token";

        /// <summary>
        /// Обнаружена replay атака с использованием токена
        /// </summary>
        public const string ReplayAttack = "replay_attack";

        /// <summary>
        /// Пользователь не найден для указанного user_id
        /// </summary>
        public const string UserNotFound = "user_not_found";
    }
}
