/*
 * Maps a DatePeriod choice to a filter Period.
 */
using GalmeRo.Common.ViewModels.BlazorComponents;

namespace GalmeRo.Common.Extensions;
using Models.Enums;

public static class DatePeriodExtensions
{
    public static Period ToFilterPeriod(this DatePeriod period)
    {
        // M1 becomes Last30days, and any unlisted value falls back to Hour rather than throwing.
        return period.Period switch
        {

            DatePeriodEnum.All => Period.AllTime,
            DatePeriodEnum.H1 => Period.Hour,
            DatePeriodEnum.H24 => Period.Day,
            DatePeriodEnum.W1 => Period.Week,
            DatePeriodEnum.M1 => Period.Last30days,
            _ => Period.Hour
        };
    }
}
