using System;
using System.Globalization;

namespace GalmeRo.Common.Helpers;

public static class DateTimeHelper
{
    /// <summary>
    /// Осуществляет попытку представить строковое значение в виде экземпляра класса DateTime, 
    /// используя первый сработавший формат из предустановленных:
    /// <list type="bullet">
    /// <item>
    /// Формат по умолчанию для текущего региона
    /// </item>
    /// <item>
    /// Международный формат (en)
    /// </item>
    /// <item>
    /// Формат для России (ru)
    /// </item>
    /// <item>
    /// Формат для стран исп. яз. (es)
    /// </item>
    /// <item>
    /// Формат для стран пор. яз. (pt)
    /// </item>
    /// </list>
    /// </summary>
    /// <param name="s">Строковое представление даты и времени.</param>
    /// <returns>Экземпляр DateTime с датой и временем, представленными строкой s, или исключение FormatException, если не найден подходящий формат.</returns>
    public static System.DateTime Parse(string s)
    {
        // The current culture is tried first, so an ambiguous day/month string follows the local
        // order before any fixed culture is tried.
        if (DateTime.TryParse(s, out DateTime t))
            return t;
        // The order matters: en is tried before ru, es and pt, so a string valid in several of
        // them takes the en reading.
        CultureInfo[] cultures = [new CultureInfo("en"), new CultureInfo("ru"), new CultureInfo("es"), new CultureInfo("pt")];
        foreach (CultureInfo culture in cultures)
            if (DateTime.TryParse(s, culture, out t))
                return t;
        throw new FormatException("String '" + s + "' was not recognized as a valid DateTime.");
    }
}
