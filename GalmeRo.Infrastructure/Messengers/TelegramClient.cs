/*
 * Asks a connection for at most one message and returns the first string it yields, either as
 * plain text or as JSON. An empty result gives null, as does a message that has no text.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Linq;
using System.Threading.Tasks;

namespace GalmeRo.Infrastructure.Messengers
{
    public class TelegramClient : IMessengerClient
    {
        public async Task<string> GetNextMessageTextAsync(IMessengerConnection connection)
        {
            var messages = await connection.ReadMessagesAsync(1, false);

            return messages.FirstOrDefault();

        }
        public async Task<string> GetNextMessageTextJsonAsync(IMessengerConnection connection)
        {
            var messages = await connection.ReadMessagesAsync(1, true);

            return messages.FirstOrDefault();
        }

    }
}
