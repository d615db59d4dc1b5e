/*
 * Settings pairing a log count with an optional end date, which stays null unless set.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.Cleaner;

public class CleanerSettings
{
    public int LogsCount { get; set; }

    public DateTime? DateTo { get; set; }
}
