namespace GalmeRo.Workflows.Contracts.Models.Enums;

/// <summary>
/// Типы аутентификации почтовых учетных записей
/// </summary>
public enum MailAuthenticationTypes
{
    /// <summary>
    /// Default is zero, so an unset value means Default rather than an undefined type.
    /// </summary>
    Default = 0,
    Office365
}
