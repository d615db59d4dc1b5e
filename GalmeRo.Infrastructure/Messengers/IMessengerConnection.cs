/*
 * Contract for checking a messenger connection and reading a given number of messages, as JSON
 * unless told otherwise.
 */
namespace GalmeRo.Infrastructure.Messengers;

public interface IMessengerConnection
{
    public Task<bool> CheckAsync();

    public Task<IEnumerable<string>> ReadMessagesAsync(int count, bool returnJson = true);
}
