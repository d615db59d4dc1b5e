namespace GalmeRo.IDP.Extensions;

/// <summary>
/// Методы и расширения для математического округления
/// </summary>
internal static class RoundExtensions
{
    /// <inheritdoc cref="Math.Round(decimal)"/>
    public static int ToInt(this decimal value) => (int)Math.Round(value);

    /// <inheritdoc cref="Math.Round(double)"/>
    public static int ToInt(this float value) => (int)Math.Round(value);
}
