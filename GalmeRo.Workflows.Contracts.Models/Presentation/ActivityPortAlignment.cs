namespace GalmeRo.Workflows.Contracts.Models.Presentation;

/// <summary>
/// Выравнивание порта относительно активности
/// </summary>
public enum ActivityPortAlignment
{
    /// <summary>
    /// Неопределенное выравнивание
    /// </summary>
    Undefined = 0,
    /// <summary>
    /// Вверху
    /// </summary>
    Top,
    /// <summary>
    /// Верх право
    /// </summary>
    TopRight,
    /// <summary>
    /// Справа
    /// </summary>
    Right,
    /// <summary>
    /// Низ право
    /// </summary>
    BottomRight,
    /// <summary>
    /// Снизу
    /// </summary>
    Bottom,
    /// <summary>
    /// Лево низ
    /// </summary>
    BottomLeft,
    /// <summary>
    /// Слева
    /// </summary>
    Left,
    /// <summary>
    /// Верх лево
    /// </summary>
    TopLeft
}
