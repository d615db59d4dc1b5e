/*
 * Named palette of colours built from hex strings. Each property calls ColorTranslator.FromHtml on
 * every access. The call parses its "#RRGGBB" string again and returns an opaque Color, and
 * nothing is cached.
 */
using System.Drawing;

namespace GalmeRo.Common.Constants;

public static class MonitoringSectorColor
{
    public static Color Green => ColorTranslator.FromHtml("#81D592");
    public static Color Red => ColorTranslator.FromHtml("#E27874");
    public static Color Yellow => ColorTranslator.FromHtml("#FFCA57");
    public static Color Blue => ColorTranslator.FromHtml("#73B7F2");
    public static Color Gray => ColorTranslator.FromHtml("#AFBACA");
    /// <summary>
    /// Black is parsed from hex like the others, so it is an unnamed colour and not the Color.Black
    /// known colour. Color equality treats the two as different; compare with ToArgb instead.
    /// </summary>
    public static Color Black => ColorTranslator.FromHtml("#000000");
    public static Color Violet => ColorTranslator.FromHtml("#3C74C4");
    public static Color Terracott => ColorTranslator.FromHtml("#E58648");
    public static Color Mint => ColorTranslator.FromHtml("#48E5B6");
    public static Color Mustard => ColorTranslator.FromHtml("#E5BD48");
    public static Color BlueSteel => ColorTranslator.FromHtml("#48BDE5");
    public static Color PurplePink => ColorTranslator.FromHtml("#E5487B");
    public static Color Indigo => ColorTranslator.FromHtml("#4872E5");
    public static Color Orchid => ColorTranslator.FromHtml("#D385FF");
}
