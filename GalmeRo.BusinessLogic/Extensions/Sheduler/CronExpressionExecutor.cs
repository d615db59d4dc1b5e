/*
 * Splits a Quartz cron expression into fields and rejects anything without six or seven. It then
 * joins phrases with commas: one clock-time phrase when seconds, minutes and hours are plain
 * numbers, otherwise one phrase per time field, then day of month, month, day of week and the
 * optional year. Connecting words come from one of two word sets chosen by language, while month
 * and day names come from the culture. For example "0 0 12 ? * MON-FRI" with no locale gives "At
 * 12:00, day of week Monday through Friday".
 */
using System.Globalization;

namespace GalmeRo.BusinessLogic.Extensions.Sheduler;

/// <summary>
/// Turns a Quartz cron expression (seconds minutes hours day-of-month month day-of-week [year])
/// into a short readable text, in Russian for a "ru" locale and in English otherwise.
/// </summary>
public static class CronExpressionExecutor
{
    private sealed record Words(
        string At, string Every, string Through, string And, string Second, string Minute, string Hour,
        string DayOfMonth, string Month, string DayOfWeek, string Year, string LastDay, string Weekday,
        string Invalid);

    private static readonly Words English = new(
        "At", "every", "through", "and", "second", "minute", "hour",
        "day of month", "month", "day of week", "year", "last day of month", "nearest weekday to day",
        "Invalid cron expression");

    private static readonly Words Russian = new(
        "В", "каждые", "по", "и", "секунда", "минута", "час",
        "день месяца", "месяц", "день недели", "год", "последний день месяца", "ближайший рабочий день к",
        "Некорректное cron-выражение");

    public static string GetReadableDescriptionOfCRON(string? cron, string? locale = null)
    {
        var culture = GetCulture(locale);
        // The invariant culture, used for a missing or unknown locale, is not "ru", so it gets
        // English; a locale such as "de-DE" gets English words but German month and day names.
        var words = culture.TwoLetterISOLanguageName == "ru" ? Russian : English;

        // Null or blank input splits into no fields and returns the invalid text; repeated spaces
        // do not create empty fields.
        var fields = (cron ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (fields.Length is < 6 or > 7)
        {
            return words.Invalid;
        }

        var parts = new List<string>();

        // The three time fields merge into one clock time only when all are bare digits: "0 30 9"
        // gives "At 09:30", and "15 30 9" gives "At 09:30:15".
        if (IsNumber(fields[0]) && IsNumber(fields[1]) && IsNumber(fields[2]))
        {
            var time = new TimeSpan(int.Parse(fields[2]), int.Parse(fields[1]), int.Parse(fields[0]));
            parts.Add($"{words.At} {time.ToString(time.Seconds == 0 ? @"hh\:mm" : @"hh\:mm\:ss")}");
        }
        else
        {
            AddField(parts, fields[0], words.Second, words, null);
            AddField(parts, fields[1], words.Minute, words, null);
            AddField(parts, fields[2], words.Hour, words, null);
        }

        AddDayOfMonth(parts, fields[3], words);
        AddField(parts, fields[4], words.Month, words, value => MonthName(value, culture));
        AddField(parts, fields[5], words.DayOfWeek, words, value => DayName(value, culture));

        if (fields.Length == 7)
        {
            AddField(parts, fields[6], words.Year, words, null);
        }

        return string.Join(", ", parts);
    }

    private static CultureInfo GetCulture(string? locale)
    {
        try
        {
            return string.IsNullOrWhiteSpace(locale) ? CultureInfo.InvariantCulture : CultureInfo.GetCultureInfo(locale);
        }
        catch (CultureNotFoundException)
        {
            return CultureInfo.InvariantCulture;
        }
    }

    private static bool IsNumber(string field) => field.All(char.IsDigit);

    private static void AddDayOfMonth(List<string> parts, string field, Words words)
    {
        if (field == "L")
        {
            parts.Add(words.LastDay);
        }
        else if (field.EndsWith('W') && IsNumber(field.TrimEnd('W')) && field.Length > 1)
        {
            // "15W" gives "nearest weekday to day 15"; a lone "W" trims to an empty string that
            // counts as a number, so the length check sends it to AddField, which shows it as
            // written.
            parts.Add($"{words.Weekday} {field.TrimEnd('W')}");
        }
        else
        {
            AddField(parts, field, words.DayOfMonth, words, null);
        }
    }

    /// <summary>
    /// Describes one field: "*" and "?" add nothing; "a/n" gives "every n unit"; "a-b" a range;
    /// "a,b" a list; anything else (L, #, W forms) is shown as written.
    /// </summary>
    private static void AddField(List<string> parts, string field, string unit, Words words, Func<string, string>? name)
    {
        if (field is "*" or "?")
        {
            return;
        }

        name ??= value => value;

        if (field.Contains('/'))
        {
            var step = field.Split('/');
            var start = step[0] is "*" or "0" or "" ? string.Empty : $" ({name(step[0])})";
            parts.Add($"{words.Every} {step[1]} {unit}{start}");
            return;
        }

        var items = field.Split(',').Select(item =>
        {
            var range = item.Split('-');
            // Each comma item is either a range "a-b" or a single value, each end named by the
            // lookup, so "MON-FRI" in day of week becomes "Monday through Friday" under the
            // invariant culture.
            return range.Length == 2 ? $"{name(range[0])} {words.Through} {name(range[1])}" : name(item);
        }).ToList();

        // Items are joined with commas and the last one with the And word: "1,15" gives "1 and
        // 15", and "1,10,20" gives "1, 10 and 20".
        var list = items.Count > 1
            ? $"{string.Join(", ", items.Take(items.Count - 1))} {words.And} {items[^1]}"
            : items[0];

        parts.Add($"{unit} {list}");
    }

    private static readonly string[] MonthKeys = ["JAN", "FEB", "MAR", "APR", "MAY", "JUN", "JUL", "AUG", "SEP", "OCT", "NOV", "DEC"];

    private static readonly string[] DayKeys = ["SUN", "MON", "TUE", "WED", "THU", "FRI", "SAT"];

    private static string MonthName(string value, CultureInfo culture)
    {
        // A three-letter key or a number from 1 to 12 maps to a zero-based index: "MAR" and "3"
        // both give 2, and GetMonthName receives the one-based month 3; anything else is returned
        // unchanged.
        var index = Array.IndexOf(MonthKeys, value.ToUpperInvariant());
        if (index < 0 && int.TryParse(value, out var number) && number is >= 1 and <= 12)
        {
            index = number - 1;
        }

        return index < 0 ? value : culture.DateTimeFormat.GetMonthName(index + 1);
    }

    /// <summary>
    /// Quartz numbers the days of the week from 1 (Sunday) to 7 (Saturday); "6#3" and "5L" are
    /// shown with the day's name.
    /// </summary>
    private static string DayName(string value, CultureInfo culture)
    {
        var suffixStart = value.IndexOfAny(['#', 'L']);
        var day = suffixStart < 0 ? value : value[..suffixStart];
        var suffix = suffixStart < 0 ? string.Empty : value[suffixStart..];

        // DayKeys starts at SUN, so its index equals the DayOfWeek value, and Quartz's "1" gives
        // index 0, Sunday; for "6#3" the day part gives Friday and the suffix is appended, giving
        // "Friday#3".
        var index = Array.IndexOf(DayKeys, day.ToUpperInvariant());
        if (index < 0 && int.TryParse(day, out var number) && number is >= 1 and <= 7)
        {
            index = number - 1;
        }

        return index < 0 ? value : culture.DateTimeFormat.GetDayName((DayOfWeek)index) + suffix;
    }
}
