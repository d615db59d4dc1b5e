using System.Threading.Tasks;

namespace GalmeRo.Common.Helpers;

/// <summary>
/// Класс предоставляет статический метод для получения результата функции по приоритету
/// из перечня функций-генераторов <see cref="IEnumerable{Func{T}}"/>.
/// </summary>
public static class PriorityRetriever
{
    /// <summary>
    /// Последовательно выполняет генераторы по их порядку в <paramref name="valueGenerators"/>.
    /// Остановка происходит при получении корректного значения, после чего оно возвращается
    /// в качестве результата из метода. Если все генераторы выполнены, возвращается <paramref name="defaultValue"/>.
    /// Если <paramref name="validator"/> не указывается, происходит проверка результата  выполнения генератора по умолчанию, null/empty.
    /// </summary>
    /// <typeparam name="T">Тип итогового значения</typeparam>
    /// <param name="valueGenerators">Перечень функций-генераторов в порядке приоритета</param>
    /// <param name="defaultValue">Значение по умолчанию</param>
    /// <param name="validator">Метод проверки корректности полученного из генератора значения</param>
    /// <returns>Полученное из генератора или значение по умолчанию параметра <paramref name="defaultValue"/></returns>
    public static T TryGetByPriority<T>(IEnumerable<Func<T>> valueGenerators, T defaultValue, Func<T, bool> validator = null)
    {
        // Generators run in order and stop at the first accepted value, so later ones never run.
        // An exception from a generator or from the validator only moves on to the next generator.
        ArgumentNullException.ThrowIfNull(valueGenerators);

        foreach (Func<T> valueGenerator in valueGenerators)
        {
            try
            {
                T value = valueGenerator();

                bool isValid = validator != null ? 
                    validator(value) :
                    IsDefaultValid(value);

                // A rejected value is dropped even from the last generator. defaultValue is
                // returned then, never the last value produced.
                if (isValid)
                    return value;
            }
            catch
            {
                // ignored
            }
        }

        // Also returned for an empty generator list.
        return defaultValue;
    }

    /// <summary>
    /// Последовательно выполняет генераторы по их порядку в <paramref name="valueGenerators"/>.
    /// Остановка происходит при получении корректного значения, после чего оно возвращается
    /// в качестве результата из метода. Если все генераторы выполнены, возвращается <paramref name="defaultValue"/>.
    /// Если <paramref name="validator"/> не указывается, происходит проверка результата  выполнения генератора по умолчанию, null/empty.
    /// </summary>
    /// <typeparam name="T">Тип итогового значения</typeparam>
    /// <param name="valueGenerators">Перечень функций-генераторов в порядке приоритета</param>
    /// <param name="defaultValue">Значение по умолчанию</param>
    /// <param name="validator">Метод проверки корректности полученного из генератора значения</param>
    /// <returns>Полученное из генератора или значение по умолчанию параметра <paramref name="defaultValue"/></returns>
    public static async Task<T> TryGetByPriorityAsync<T>(IEnumerable<Func<Task<T>>> valueGenerators, T defaultValue, Func<T, Task<bool>> validator = null)
    {
        ArgumentNullException.ThrowIfNull(valueGenerators);

        foreach (Func<Task<T>> valueGenerator in valueGenerators)
        {
            try
            {
                Task<T> task = valueGenerator();
                // A generator that returns a null task is skipped instead of awaited.
                if (task == null) continue;

                // Faults from the awaited task, cancellation included, are swallowed by the catch
                // like synchronous ones.
                T value = await task;

                bool isValid = validator != null ?
                    await validator(value) :
                    IsDefaultValid(value);

                if (isValid)
                    return value;
            }
            catch
            {
                // ignored
            }
        }

        return defaultValue;
    }

    /// <summary>
    /// Если <paramref name="value"/> равен null или string.Empty, будет возвращен false. В противоположном случае будет возвращен true.
    /// </summary>
    private static bool IsDefaultValid<T>(T value)
    {
        // Without a validator, null and blank strings are rejected. Value types are always
        // accepted, so 0 or false counts as a result.
        if (value is null) return false;

        // Случай для обработки пустого string.Empty
        if (value is string sValue && string.IsNullOrWhiteSpace(sValue)) return false;

        return true;
    }

    /// <summary>
    /// Метод является обычной обёрткой над методами <see cref="IEnumerable{Func{T}}"/> для ясного и короткого написания.
    /// </summary>
    public static IEnumerable<Func<T>> CreateGenerators<T>(params Func<T>[] generators)
    {
        // Returns the same array, without copying it.
        return generators;
    }
}
