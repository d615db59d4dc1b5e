/*
 * Wraps one TelegramBotClient, built from the bot key passed to the constructor, behind
 * ITelegramBotClientWrapper so that a connection can be handed a substitute. Both methods pass
 * their call straight to the library and return its result unchanged, and any library exception
 * reaches the caller.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telegram.Bot;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Telegram.Bot.Types;
using Telegram.Bot.Types.Enums;

namespace GalmeRo.Infrastructure.Messengers
{
    public class TelegramBotClientWrapper : ITelegramBotClientWrapper
    {

        private readonly TelegramBotClient _client;

        public TelegramBotClientWrapper(string botKey)
        {
            _client = new TelegramBotClient(botKey);
        }
        public async Task<bool> CheckConnection()
        {
            return await _client.TestApi();
            
        }

        /// <summary>
        /// Null arguments are passed on as they are, so offset, limit and timeout are left to the
        /// Telegram defaults.
        /// </summary>
        public async Task<Update[]> GetMessagesAsync(
            int? offset = default, 
            int? limit = default, 
            int? timeout = default, 
            IEnumerable<UpdateType> updateTypes = default, 
            CancellationToken cancellationToken = default)
        {
            return await _client.GetUpdates(offset, limit, timeout, updateTypes, cancellationToken);
        }


    }
}
