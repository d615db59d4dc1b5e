using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using GalmeRo.Workflows.Contracts.Models.DataAccess;
using GalmeRo.Workflows.Contracts.Models.Enums;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using System;

namespace GalmeRo.Workflows.Contracts.Extensions;

/// <summary>
/// Расширение для списков параметров активности
/// </summary>
public static class ActivityParameterExtensions
{
    #region Список входных параметров

    /// <summary>
    /// Возвращает обязательный входной параметра. В случае если параметр не найден то генерирует исключение
    /// </summary>
    /// <param name="parameters">Список параметров</param>
    /// <param name="name">Имя параметра</param>
    /// <exception cref="ArgumentNullException">Если запрашиваемый параметр не найден</exception>
    public static TParameter GetRequiredParameter<TParameter>(this List<ActivityParameter> parameters, string name) where TParameter : ActivityParameter
    {
        // Both a missing name and a parameter of another type end up null here and are reported
        // the same way.
        var parameter = parameters.GetParameter<TParameter>(name);

        if (parameter == null)
        {
            // The exception carries the parameter name, so the caller sees which required input
            // was absent.
            throw new ArgumentNullException(name);
        }
        return parameter;
    }
    /// <summary>
    /// Возвращает входной параметр с заданным именем или значение по-умолчанию
    /// </summary>
    /// <param name="parameters">Список параметров</param>
    /// <param name="name">Имя параметра</param>
    public static TParameter GetParameter<TParameter>(this ConcurrentBag<ActivityParameter> parameters, string name)  where TParameter : ActivityParameter
    {
        // Takes a snapshot of the bag so the lookup runs on a stable list while other threads may
        // still add to it.
        return parameters.ToList().GetParameter<TParameter>(name);
    }

    /// <summary>
    /// Возвращает значение параметра воркфлоу
    /// </summary>
    /// <param name="parameters">Список параметров</param>
    /// <param name="id">Идентификатор параметра</param>
    public static string GetParameter(this ConcurrentBag<ActivityParameter> parameters, Guid id)
    {
        // Snapshot of the bag, then lookup by Id; returns null when no parameter has that Id.
        return parameters.ToList().GetWorkflowParameter(id);
    }

    /// <summary>
    /// Возвращает значение параметра воркфлоу
    /// </summary>
    /// <param name="parameters">Список параметров</param>
    /// <param name="id">Идентификатор параметра</param>
    public static string GetWorkflowParameter(this List<ActivityParameter> parameters, Guid id)
    {
        // Takes the first parameter whose Id matches; later duplicates with the same Id are
        // ignored.
        ActivityParameter param = parameters.ToList().Find(x => x.Id == id);
        if (param is null) return null;
        // Number, boolean and date values use ToString with the current culture, so the text can
        // differ between machines.
        return param switch
        {
            ActivityParameter.PlainNumberParameter p => p.Value.ToString(),
            ActivityParameter.PlainTextParameter p => p.Value,
            ActivityParameter.BooleanParameter p => p.Value.ToString(),
            ActivityParameter.DateTimeParameter p => p.Value.ToString(),
            _ => throw new ArgumentException("Invalid workflow parameter type", param?.GetType().ToString())
        };
    }


    /// <summary>
    /// Возвращает входной параметр с заданным именем или значение по-умолчанию
    /// </summary>
    /// <param name="parameters">Список параметров</param>
    /// <param name="name">Имя параметра</param>
    public static TParameter GetParameter<TParameter>(this List<ActivityParameter> parameters, string name) where TParameter : ActivityParameter
    {
        // The direct cast throws InvalidCastException if the name matches a parameter of another
        // type; a missing name gives null.
        return (TParameter)parameters.Find(p => p.Name == name);
    }

    #endregion
}
