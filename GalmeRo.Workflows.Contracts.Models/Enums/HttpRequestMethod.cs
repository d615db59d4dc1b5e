namespace GalmeRo.Workflows.Contracts.Models.Enums;

/// <summary>
/// Тип HTTP запроса
/// </summary>
public enum HttpRequestMethod
{
    /// <summary>
    /// Неопределенный тип запроса
    /// </summary>
    Undefined = 0,
    /// <summary>
    /// GET
    /// </summary>
    Get = 1,
    /// <summary>
    /// POST
    /// </summary>
    Post = 2,
    /// <summary>
    /// PUT
    /// </summary>
    Put = 3,
    /// <summary>
    /// DELETE
    /// </summary>
    Delete = 4
}
