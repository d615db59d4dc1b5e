/*
 * Supplies the current time for callers; Now gives UTC time, while Today gives the local calendar
 * date.
 */
namespace Master.Common
{
    public sealed class DateTimeProvider : IDateTimeProvider
    {
        public DateTime Now => DateTime.UtcNow;

        public DateTime Today => DateTime.Today;
    }
}
