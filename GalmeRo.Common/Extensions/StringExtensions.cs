/*
 * String helpers for a digits-only check and for joining items with a separator.
 */
namespace GalmeRo.Common.Extensions;

using System.Linq;
using System.Collections.Generic;

public static class StringExtensions
{
    public static bool IsNumeric(this string value)
    {
        value = value.Trim();

        // Spaces are trimmed; empty input, signs and decimal points give false, as in "-5".
        return !string.IsNullOrEmpty(value) && value.All(char.IsNumber);
    }

    public static string ToGroupString(this IEnumerable<string> items, string separator = ",")
    {
        return string.Join(separator, items);
    }
}
