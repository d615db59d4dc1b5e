/*
 * Puts a Telegram bot client behind an interface offering a connection check and update fetching.
 * Offset, limit, long-poll timeout and an update-type filter follow the Bot API getUpdates
 * parameters.
 */
using Telegram.Bot.Types.Enums;
using Telegram.Bot.Types;

namespace GalmeRo.Infrastructure.Messengers;

public interface ITelegramBotClientWrapper
{
    public Task<bool> CheckConnection();
    public Task<Update[]> GetMessagesAsync(int? offset = null,
        int? limit = null,
        int? timeout = null,
        IEnumerable<UpdateType>? updateTypes = default,
        CancellationToken cancellationToken = default);
}
