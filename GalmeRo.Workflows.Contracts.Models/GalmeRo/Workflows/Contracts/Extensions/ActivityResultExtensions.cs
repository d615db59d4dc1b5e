using System;
using System.Collections.Generic;

using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Contracts.Tools;

namespace GalmeRo.Workflows.Contracts.Extensions;

/// <summary>
/// Расширение для списков результатов активности
/// </summary>
public static class ActivityResultExtensions
{
    #region Список результатов выполнения предыдущих активностей

    /// <summary>
    /// Возвращает значение результата активности
    /// </summary>
    /// <param name="activitiesResults">Список активностей и их результатов</param>
    /// <param name="resultParam">Параметр-результат активности</param>
    public static string GetResultValue(this Dictionary<Guid, List<ActivityResult>> activitiesResults, ActivityResultParameter resultParam)
    {
        // A new accessor is built over the dictionary on every call; nothing is cached between
        // calls.
        return ActivityResultAccessor.Create(activitiesResults).GetActivityResultValue(resultParam);
    }

    /// <summary>
    /// Возвращает значение результата активности
    /// </summary>
    /// <param name="activitiesResults">Список активностей и их результатов</param>
    /// <param name="resultParam">Параметр-результат активности</param>
    /// <param name="value">Значение</param>
    public static bool TryGetResultValue(this Dictionary<Guid, List<ActivityResult>> activitiesResults, ActivityResultParameter resultParam, out string value)
    {
        // A found result with a null Value still returns true, so true means the result exists,
        // not that it has a value.
        var result = ActivityResultAccessor.Create(activitiesResults).GetActivityResult(resultParam);
        if (result is not null)
        {
            value = result.Value;
            return true;
        }
        value = null;
        return false;

    }

    /// <summary>
    /// Возвращает мета-информацию результата активности.
    /// Описание, тип данных, доступные ПА для получения значения результата
    /// </summary>
    /// <param name="activitiesResults">Список активностей и их результатов</param>
    /// <param name="resultParam">Параметр-результат активности</param>
    public static ActivityResult GetResultDefinition(
        this Dictionary<Guid, List<ActivityResult>> activitiesResults,
        ActivityResultParameter resultParam)
    {
        return ActivityResultAccessor.Create(activitiesResults).GetActivityResult(resultParam);
    }

    /// <summary>
    /// Возвращает результат активности по имени
    /// </summary>
    /// <param name="results">Список результатов активности</param>
    /// <param name="name">Имя результата активности</param>
    public static string GetParameterValue(this List<ActivityResult> results, string name)
    {
        // Case-sensitive match on Name, unlike the generic overload below; returns null when no
        // result matches.
        return results.Find(p => p.Name == name)?.Value;
    }

    /// <summary>
    /// Возвращает результат активности по имени
    /// </summary>
    /// <param name="results">Список результатов активности</param>
    /// <param name="name">Имя результата активности</param>
    public static TResult GetParameterValue<TResult>(this List<ActivityResult> results, string name) where TResult : IConvertible
    {
        // Matches the name ignoring case under the current culture and takes the first match.
        string val = results.Find(p => p.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase))?.Value;
        // Missing, null or empty values give default(TResult), for example 0 for int, so absence
        // cannot be told apart from a real zero.
        if (string.IsNullOrEmpty(val)) return default;
        // Convert.ChangeType uses the current culture, so "1,5" parses as a decimal number only
        // where the comma is the decimal separator; malformed text throws FormatException.
        return (TResult)Convert.ChangeType(val, typeof(TResult));
    }

    #endregion
}
