/*
 * Login and password pair serialized under lowercase JSON names; both start as empty strings
 * unless the two-argument constructor sets them.
 */
using System.Text.Json.Serialization;

namespace GalmeRo.BusinessLogic.Abstractions.Models.RpaParameters;

public class AuthCredentialModel
{
    public AuthCredentialModel() { }

    public AuthCredentialModel(string login, string password)
    {
        Login = login;
        Password = password;
    }

    [JsonPropertyName("login")]
    public string Login { get; set; } = string.Empty;

    [JsonPropertyName("password")]
    public string Password { get; set; } = string.Empty;
}
