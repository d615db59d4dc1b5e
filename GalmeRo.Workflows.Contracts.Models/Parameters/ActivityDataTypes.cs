using System;

namespace GalmeRo.Workflows.Contracts.Models.Parameters;

/// <summary>
/// Виды типов данных, используемых в параметрах активности для сериализации/десериализации
/// </summary>
public enum ActivityDataTypes
{
    /// <summary>
    /// Undefined is zero; the following members number implicitly, so new entries belong at the
    /// end.
    /// </summary>
    Undefined=0,
    /// <summary>
    /// Текстовый параметр
    /// </summary>
    Text,
    /// <summary>
    /// Числовой параметр
    /// </summary>
    Number,
    /// <summary>
    /// Логический параметр
    /// </summary>
    Bool,
    /// <summary>
    /// Защищенную строка
    /// </summary>
    SecureData,
    /// <summary>
    /// Логин/пароль пользовательской учетной записи
    /// </summary>
    AuthCredential,
    /// <summary>
    /// DateTime takes 6 implicitly and Filter 7; removing Filter shifts nothing before it.
    /// </summary>
    DateTime,
    /// <summary>
    /// The member is kept so previously stored values still deserialize until they are migrated.
    /// </summary>
    [Obsolete("Используется в параметрах 3.0. Убрать с мигратором 3.0->3.1")]
    Filter
}
