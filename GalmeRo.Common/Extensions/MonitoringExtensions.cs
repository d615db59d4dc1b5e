namespace GalmeRo.Common.Extensions;

public static class MonitoringExtensions
{
    /// <summary>
    /// Represence decimal value as a valid percent string without trailing zeros
    /// </summary>
    /// <param name="value">Decimal value (0.1-1)</param>
    private static string ToPercentString(this decimal value)
    {
        // The "####" format drops trailing zeros and rounds. Values below 1% give "0". For
        // example, 3 of 8 is 0.375, which becomes "38". Greater values print plainly, so 200%
        // gives "200".
        return Math.Floor(value * 100) == decimal.Zero ? "0" : (value * 100).ToString("####");
    }

    public static string ToPercentOfValue(this int value, int totalValue)
    {
        // A zero total yields "0" instead of throwing on divide by zero.
        return totalValue == 0 ? "0" : Decimal.Divide(value, totalValue).ToPercentString();
    }
}
