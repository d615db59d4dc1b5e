/*
 * Schedule definition with a required name of at most 100 characters, a mode, a cron expression
 * and calendar text. CalendarDates parses CalendarData afresh on every read.
 */
using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models.ScheduleTypes
{
    public class ScheduleDefinitionModel
    {
        public long Id { get; set; }

        [Required]
        [MaxLength(100)]
        public string Name { get; set; }

        public ScheduleMode ScheduleMode { get; set; }

        [MaxLength(100)]
        public string CronExpression { get; set; }

        public string CalendarData { get; set; }

        public List<DateOnly> CalendarDates
        {
            get
            {
                // Null or empty gives an empty list. Otherwise each ";"-separated part goes
                // through DateOnly.Parse and the results are sorted ascending, so any blank or
                // unparsable part throws.
                if (!string.IsNullOrEmpty(CalendarData))
                {
                    string[] arrayData = CalendarData.Split(";");
                    return arrayData.Select(DateOnly.Parse).OrderBy(p => p).ToList();
                }

                return new List<DateOnly>();
            }
        }

        public string CalendarStartTimes { get; set; }
    }
}
