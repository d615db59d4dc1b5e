namespace GalmeRo.EventHandling.ExternalSources.Telegram;

/// <summary>
/// Конфигурация для Telegram webhook
/// </summary>
public class TelegramConfiguration
{
    /// <summary>
    /// Telegram Bot Token
    /// </summary>
    public string BotToken { get; set; } = string.Empty;

    /// <summary>
    /// IP адрес/домен для webhook (publicly accessible URL)
    /// </summary>
    public string WebhookUrl { get; set; } = string.Empty;

    /// <summary>
    /// Секретный токен для верификации webhook (опционально)
    /// </summary>
    public string SecretToken { get; set; } = string.Empty;

    /// <summary>
    /// Включить webhook
    /// </summary>
    public bool Enabled { get; set; }

    /// <summary>
    /// ID типа события для принятия сообщений из Telegram
    /// </summary>
    public long EventTypeId { get; set; }

    /// <summary>
    /// Максимальное количество подключений для webhook
    /// </summary>
    public int MaxConnections { get; set; } = 40;

    /// <summary>
    /// Разрешенные типы обновлений
    /// </summary>
    public List<string> AllowedUpdates { get; set; } = new() { "message", "edited_message", "callback_query" };
}
