/*
 * Like Period with Today inserted at 1, so every later member's number is one higher than in
 * Period.
 */
namespace GalmeRo.Common.Models.Enums;

public enum PeriodExt
{
    Hour,
    Today,
    Day,
    Week,
    Last30days,
    AllTime
}
