/*
 * Reads pending Telegram messages through an ITelegramBotClientWrapper, which is either built from
 * a bot key or injected. ReadMessagesAsync polls for message updates and confirms everything it
 * received with a second poll. It then maps each update to its text or to a JSON copy of its
 * message.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Text.Json;
using Telegram.Bot;
using Telegram.Bot.Polling;
using Telegram.Bot.Types.Enums;
using Telegram.Bot.Types;
using Message = Telegram.Bot.Types.Message;
using System.Text.Encodings.Web;
using System.Text.Unicode;

namespace GalmeRo.Infrastructure.Messengers
{
    public class TelegramConnection : IMessengerConnection
    {


        public TelegramConnection(string botKey)
        {
            Bot = new TelegramBotClientWrapper(botKey);
        }

        public TelegramConnection(ITelegramBotClientWrapper botClientWrapper)
        {
            Bot = botClientWrapper;
        }

        public async Task<bool> CheckAsync()
        {
            return await Bot.CheckConnection();
        }

        public ITelegramBotClientWrapper Bot { get; set; }

        public async Task<IEnumerable<string>> ReadMessagesAsync(int count, bool returnJson)
        {
            // The limit caps the batch, so a count of 1 returns at most one update. The follow-up
            // poll passes the last update's id plus one as the offset, which tells Telegram to
            // drop that update and all earlier ones, so the next read does not see them again.
            var newUpdates = await Bot.GetMessagesAsync(limit: count, updateTypes: new List<UpdateType>
            {
                UpdateType.Message,
            });

            //Settings of the answer
            if (newUpdates.Length > 0)
            {
                var serializerOptions = new JsonSerializerOptions
                {
                    Encoder = JavaScriptEncoder.Create(UnicodeRanges.BasicLatin, UnicodeRanges.Cyrillic, UnicodeRanges.Arabic)
                };

                // mark updates as read
                await Bot.GetMessagesAsync(newUpdates[^1]?.Id + 1, updateTypes: new List<UpdateType>
                {
                        UpdateType.Message,
                });

                // Select is lazy, so serialization runs only when the caller enumerates the
                // result. A message without text gives a null entry.
                return returnJson ? newUpdates.Select(x => JsonSerializer.Serialize(x?.Message, serializerOptions))
                    : newUpdates.Select(x => x?.Message?.Text);
            }
            else
            {
                // An empty list is returned when nothing is pending, so callers get an empty
                // sequence rather than null.
                return new List<string>();
            }
        }
    }
}
