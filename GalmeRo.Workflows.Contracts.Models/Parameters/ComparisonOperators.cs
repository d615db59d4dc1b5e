namespace GalmeRo.Workflows.Contracts.Models.Parameters;

/// <summary>
/// Операторы сравнения
/// </summary>
public enum ComparisonOperators
{
    /// <summary>
    /// Zero means no operator chosen; explicit values keep stored operators stable when members are
    /// added.
    /// </summary>
    Undefined = 0,
    /// <summary>
    /// Содержит
    /// </summary>
    Contains = 1,
    /// <summary>
    /// Не содержит
    /// </summary>
    NotContain = 2,
    /// <summary>
    /// Равно
    /// </summary>
    Equal = 3,
    /// <summary>
    /// Не равно
    /// </summary>
    NotEqual = 4,
    /// <summary>
    /// Начинается с
    /// </summary>
    StartsWith = 5,
    /// <summary>
    /// Заканчивается на
    /// </summary>
    EndsWith = 6,
    /// <summary>
    /// Меньше чем
    /// </summary>
    LessThan = 7,
    /// <summary>
    /// Больше чем
    /// </summary>
    MoreThan = 8,
}
