/*
 * Carries log counts, an optional end date and picker text, plus a timestamp format constant with
 * milliseconds and UTC.
 */
using System;

namespace GalmeRo.Common.ViewModels;

public class TaskHistoryLogsViewModel
{
    public const string TIME_FORMAT = "yyyy-MM-ddTHH:mm:ss.fffZ";
    public int TotalLogsCount { get; set; }
    public int LogsCountForDeletion { get; set; }
    public DateTime? DateTo { get; set; }
    public string DatePicker { get; set; }
}
