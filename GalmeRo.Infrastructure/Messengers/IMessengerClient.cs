namespace GalmeRo.Infrastructure.Messengers;

public interface IMessengerClient
{
    /// <summary>
    /// Возвращает текст последнего сообщения только от одного пользователя
    /// </summary>
    /// <returns>Текст сообщения</returns>
    public Task<string> GetNextMessageTextAsync(IMessengerConnection connection);

    /// <summary>
    /// Возвращает json с текстом последнего сообщения только от одного пользователя
    /// </summary>
    /// <returns>Текст сообщения</returns>
    public Task<string> GetNextMessageTextJsonAsync(IMessengerConnection connection);

}
