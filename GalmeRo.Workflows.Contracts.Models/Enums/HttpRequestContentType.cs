namespace GalmeRo.Workflows.Contracts.Models.Enums;

/// <summary>
/// Тип контента передаваемого в HTTP запросе
/// </summary>
public enum HttpRequestContentType
{
    /// <summary>
    /// Неопределенный тип контента
    /// </summary>
    Undefined = 0,
    /// <summary>
    /// application/json
    /// </summary>
    ApplicationJson = 1,
    /// <summary>
    /// application/xml
    /// </summary>
    ApplicationXml = 2,
    /// <summary>
    /// text/xml
    /// </summary>
    TextXml = 3
}
