/*
 * Each member carries a Description attribute naming its period; H24 is declared first, so it has
 * the value 0 and is the enum's default.
 */
using System.ComponentModel;

namespace GalmeRo.Common.ViewModels.BlazorComponents;

public enum DatePeriodEnum
{
    //Choosing time period for BlazorWidgets
    [Description("Last24Hours")]
    H24,
    [Description("LastHour")]
    H1,
    [Description("LastWeek")]
    W1,
    [Description("LastMonth")]
    M1,
    [Description("LastYear")]
    Y1,
    [Description("All")]
    All,
}
