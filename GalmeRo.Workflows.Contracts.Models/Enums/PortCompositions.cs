namespace GalmeRo.Workflows.Contracts.Models.Enums;

/// <summary>
/// Перечень возможных композиций входящих и исходящих линий из блока/активности
/// </summary>
public enum PortCompositions
{
    /// <summary>
    /// Неопределенная композиция портов
    /// </summary>
    Undefined = 0,
    /// <summary>
    /// Регулярная композиция
    /// </summary>
    Regular = 1,
    /// <summary>
    /// Условная композиция
    /// </summary>
    Conditional = 2,
    /// <summary>
    /// Групповая композиция
    /// </summary>
    Group = 3
}
