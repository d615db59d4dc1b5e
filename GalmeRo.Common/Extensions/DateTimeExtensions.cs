using System.Globalization;

namespace GalmeRo.Common.Extensions;

/// <summary>
/// Extensions for DataTime
/// </summary>
public static class DateTimeExtensions
{
    /// <summary>
    /// Converts UTC datetime to datetime with specified timezone.
    /// </summary>
    /// <param name="dateTime">DateTime to convert</param>
    /// <param name="clientTimeZoneOffset">Number of hours for correct time</param>
    /// <returns>Datetime with new timezone</returns>
    public static DateTime ToClientTime(this DateTime dateTime, int clientTimeZoneOffset)
    {
        // The offset is whole hours, so half-hour zones cannot be expressed. The Kind of the input
        // is left unchanged.
        dateTime = dateTime.AddHours(clientTimeZoneOffset);
        return dateTime;
    }

    /// <summary>
    /// Converts time to UTC timezone.
    /// </summary>
    /// <param name="datetime">DateTime to convert</param>
    /// <param name="clientTimeZoneOffset">Number of hours for correct time</param>
    /// <returns>DateTime in UTC</returns>
    public static DateTime ToUtcTime(this DateTime datetime, int clientTimeZoneOffset)
    {
        // Inverse of ToClientTime, subtracting the same hour offset. For example, 14:00 with
        // offset 3 gives 11:00 marked Utc.
        datetime = datetime.AddHours(-clientTimeZoneOffset);
        // Kind is forced to Utc whatever the input Kind was, so later conversions will not shift
        // the value again.
        return DateTime.SpecifyKind(datetime, DateTimeKind.Utc);
    }

    /// <summary>
    /// Get date and time as a string in subculture with offset.
    /// </summary>
    /// <param name="dateTime">DateTime to convert</param>
    /// <param name="clientTimeZoneOffset">Number of hours for correct time</param>
    /// <returns>DateTime string</returns>
    public static string ToDateTimeString(this DateTime? dateTime, int clientTimeZoneOffset = 0)
    {
        // A null date yields an empty string rather than throwing, so empty fields render blank.
        return dateTime != null ? dateTime.Value.ToDateTimeString(clientTimeZoneOffset) : string.Empty;
    }

    /// <summary>
    /// Get date and time as a string in subculture with offset.
    /// </summary>
    /// <param name="dateTime">DateTime to convert</param>
    /// <param name="clientTimeZoneOffset">Number of hours for correct time</param>
    /// <returns>DateTime string</returns>
    public static string ToDateTimeString(this DateTime dateTime, int clientTimeZoneOffset = 0)
    {
        // Uses CurrentUICulture, not CurrentCulture, so the format follows the UI language of the
        // request thread.
        return dateTime.AddHours(clientTimeZoneOffset).ToString(CultureInfo.CurrentUICulture);
    }

    /// <summary>
    /// Get date as a string in subculture with offset.
    /// </summary>
    /// <param name="dateTime">DateTime to convert</param>
    /// <param name="clientTimeZoneOffset">Number of hours for correct time</param>
    /// <returns>DateTime string</returns>
    public static string ToDateString(this DateTime? dateTime, int clientTimeZoneOffset = 0)
    {
        // A null date yields an empty string.
        return dateTime != null ? dateTime.Value.ToDateString(clientTimeZoneOffset) : string.Empty;
    }

    /// <summary>
    /// Get date as a string in subculture with offset.
    /// </summary>
    /// <param name="dateTime">DateTime to convert</param>
    /// <param name="clientTimeZoneOffset">Number of hours for correct time</param>
    /// <returns>DateTime string</returns>
    public static string ToDateString(this DateTime dateTime, int clientTimeZoneOffset = 0)
    {
        // "d" is the culture's short date pattern. The hour offset can still move the date across
        // midnight, for example 23:00 with offset 2 shows the next day.
        return dateTime.AddHours(clientTimeZoneOffset).ToString("d", CultureInfo.CurrentUICulture);
    }
}
