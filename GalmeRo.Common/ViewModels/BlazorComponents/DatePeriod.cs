/*
 * Describes a look-back period: a label key built from the enum name, an hour count, and a start
 * time derived from that count.
 */
using System;

namespace GalmeRo.Common.ViewModels.BlazorComponents
{
    public class DatePeriod
    {
        public DatePeriod(DatePeriodEnum datePeriod = DatePeriodEnum.H24, int hours = 24)
        {
            Hours = hours;
            // With the default arguments this gives the text DatePeriodLabel_H24 and 24 hours;
            // Hours is not derived from the enum, so callers must pass matching values.
            Text = $"DatePeriodLabel_{datePeriod}";
            Period = datePeriod;
        }

        public DatePeriodEnum Period { get; init; }
        public string Text { get; init; }
        public int Hours { get; init; }
        /// <summary>
        /// Recomputed on every read from the current UTC time, so with Hours 24 it is UtcNow minus
        /// 24 hours at that moment.
        /// </summary>
        public DateTime StartDate => DateTime.UtcNow.AddHours(-Hours);
    }
}
