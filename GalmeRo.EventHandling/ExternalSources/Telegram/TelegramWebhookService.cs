/*
 * Registers the configured URL as the bot's Telegram webhook when the host starts and removes it
 * when the host stops; it receives no updates itself. StartAsync skips setup and only logs when
 * the webhook is disabled or the token or URL is blank. Setup errors are logged rather than
 * thrown, so host startup continues. StopAsync deletes the webhook only if a client was created.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using GalmeRo.EventHandling.Abstractions.Services;
using Telegram.Bot;
using Telegram.Bot.Types;

namespace GalmeRo.EventHandling.ExternalSources.Telegram;

/// <summary>
/// Hosted service для настройки Telegram webhook
/// </summary>
public class TelegramWebhookService : IHostedService
{
    private readonly ILogger<TelegramWebhookService> _logger;
    private readonly TelegramConfiguration _config;
    private ITelegramBotClient? _botClient;

    public TelegramWebhookService(
        IOptions<TelegramConfiguration> config,
        ILogger<TelegramWebhookService> logger)
    {
        _config = config.Value;
        _logger = logger;
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        if (!_config.Enabled)
        {
            _logger.LogInformation("Telegram webhook is disabled in configuration");
            return;
        }

        if (string.IsNullOrWhiteSpace(_config.BotToken))
        {
            _logger.LogWarning("Telegram webhook is enabled but BotToken is not configured");
            return;
        }

        if (string.IsNullOrWhiteSpace(_config.WebhookUrl))
        {
            _logger.LogWarning("Telegram webhook is enabled but WebhookUrl is not configured");
            return;
        }

        try
        {
            // The client is assigned before SetWebhook, so StopAsync still tries a delete if the
            // call below fails. AllowedUpdates names lose their underscores and match UpdateType
            // case-insensitively: "edited_message" becomes "editedmessage", matching
            // EditedMessage. An unknown name throws inside Enum.Parse and is caught below, so no
            // webhook is set.
            _botClient = new TelegramBotClient(_config.BotToken);

            // Настройка webhook
            await _botClient.SetWebhook(
                url: _config.WebhookUrl,
                allowedUpdates: _config.AllowedUpdates
                    .Select(u => Enum.Parse<global::Telegram.Bot.Types.Enums.UpdateType>(u.Replace("_", string.Empty), ignoreCase: true))
                    .ToArray(),
                maxConnections: _config.MaxConnections,
                secretToken: _config.SecretToken,
                cancellationToken: cancellationToken);

            // Reads the registration back so the log shows the URL Telegram stored and how many
            // updates are waiting.
            var webhookInfo = await _botClient.GetWebhookInfo(cancellationToken);
            _logger.LogInformation(
                "Telegram webhook configured: Url={Url}, PendingUpdateCount={PendingCount}",
                webhookInfo.Url,
                webhookInfo.PendingUpdateCount);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error setting up Telegram webhook");
        }
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        // The Enabled check also applies here, so turning the setting off at runtime skips the
        // delete.
        if (_botClient != null && _config.Enabled)
        {
            try
            {
                await _botClient.DeleteWebhook(cancellationToken: cancellationToken);
                _logger.LogInformation("Telegram webhook deleted");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error deleting Telegram webhook");
            }
        }
    }
}
