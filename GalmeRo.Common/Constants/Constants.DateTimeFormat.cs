/*
 * Day-first date and 24-hour time patterns, joined by a space in the full pattern.
 */
namespace GalmeRo.Common.Constants
{
    public static class DateTimeFormat
    {
        public const string SHORT_DATE_PATTERN = "dd.MM.yyyy";
        public const string LONG_TIME_PATTERN = "HH:mm:ss";
        public const string FULL_DATE_TIME_PATTERN = "dd.MM.yyyy HH:mm:ss";
    }
}
