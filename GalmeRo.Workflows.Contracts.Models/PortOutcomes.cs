namespace GalmeRo.Workflows.Contracts.Models;

/// <summary>
/// Перечень возможных исходов из выполнения активности
/// </summary>
public enum PortOutcomes
{
    /// <summary>
    /// Неопределенный исход из выполнения блока
    /// </summary>
    Undefined = 0,
    /// <summary>
    /// Values are explicit, so declaration order does not matter; Then and Else continue the step
    /// of ten after Failed.
    /// </summary>
    Then = 60,
    /// <summary>
    /// Any new outcome needs a value not already used by the inputs and outputs below.
    /// </summary>
    Else = 70,

    #region Входы
    /// <summary>
    /// Вход сверху
    /// </summary>
    InTop = 10,
    /// <summary>
    /// Вход снизу
    /// </summary>
    InBottom = 20,
    /// <summary>
    /// Вход слева
    /// </summary>
    InLeft = 30,
    #endregion

    #region Выходы

    /// <summary>
    /// Успешное выполнение активности, движение слева направо
    /// </summary>
    Out = 40,

    /// <summary>
    /// Выход при обработке ошибок выполнения активности
    /// </summary>
    Failed = 50
    #endregion
}
