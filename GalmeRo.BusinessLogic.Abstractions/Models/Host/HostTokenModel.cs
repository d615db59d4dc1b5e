using System.Text.Json.Serialization;

namespace GalmeRo.BusinessLogic.Abstractions.Models.Host;

/// <summary>
/// Модель ответа токена хоста
/// </summary>
/// <param name="name">Имя хоста</param>
/// <param name="token">Токен</param>
public sealed class HostTokenModel(string name, string token)
{
    /// <summary>
    /// Имя хоста
    /// </summary>
    [JsonPropertyName("machineName")]
    public string Name { get; set; } = name;

    /// <summary>
    /// Токен
    /// </summary>
    [JsonPropertyName("access_token")]
    public string Token { get; set; } = token;
}
