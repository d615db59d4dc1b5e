/*
 * Time ranges for filtering, from the last hour to all time.
 */
namespace GalmeRo.Common.Models.Enums;

public enum Period
{
    Hour,
    Day,
    Week,
    Last30days,
    AllTime
}
