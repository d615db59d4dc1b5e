namespace GalmeRo.BusinessLogic.Abstractions.Auth;

/// <summary>
/// Данные refresh токена
/// </summary>
public sealed class RefreshTokenData
{
    /// <summary>
    /// ID пользователя
    /// </summary>
    public required string UserId { get; init; }

    /// <summary>
    /// Идентификатор семьи токенов (для обнаружения replay атак)
    /// </summary>
    public required string FamilyId { get; init; }

    /// <summary>
    /// Дата истечения токена
    /// </summary>
    public required DateTime ExpiresAtUtc { get; init; }

    /// <summary>
    /// Дата создания токена
    /// </summary>
    public required DateTime CreatedAtUtc { get; init; }
}
