/*
 * Immutable record of a log count and the last log time, which may be null.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.Cleaner;

public record LogsStatistic(int LogsCount, DateTime? LastLogTime);
