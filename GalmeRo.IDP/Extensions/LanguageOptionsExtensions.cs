using GalmeRo.Common.Enums;
using GalmeRo.IDP.Core.Constants;

namespace GalmeRo.IDP.Extensions;

/// <summary>
/// Maps document languages to tessdata file prefixes; every path with no language given falls back
/// to Russian.
/// </summary>
internal static class LanguageOptionsExtensions
{
    /// <summary>
    /// Преобразует значение перечислимого типа <see cref="LanguageOptions"/> в префикс файла tessdata
    /// </summary>
    /// <param name="lang">Язык документа</param>
    /// <returns>Строка вида "rus", соответствующая файлу tessdata</returns>
    /// <exception cref="ArgumentOutOfRangeException">Поставлено что-то неожиданное</exception>
    public static string GetTessDataFilePref(this LanguageOptions? lang)
    {
        // A null language is not an error: it takes the same default as an empty list.
        if (lang.HasValue)
        {
            return GetTessDataFilePref(lang.Value);
        }

        return IdpConstants.TESSERACT_DEFAULT_LANGUAGE;
    }

    /// <inheritdoc cref="GetTessDataFilePref(LanguageOptions?)"/>
    public static string GetTessDataFilePref(this LanguageOptions lang)
    {
        // Only five languages are mapped; any other enum value throws, so a new language needs a
        // case here.
        return lang switch
        {
            LanguageOptions.Russian => "rus",
            LanguageOptions.English => "eng",
            LanguageOptions.Portuguese => "por",
            LanguageOptions.Spanish => "spa",
            LanguageOptions.Latin => "lat",
            _ => throw new ArgumentOutOfRangeException(paramName: nameof(lang), message: $"Not expected language value: {lang}")
        };
    }

    /// <inheritdoc cref="GetTessDataFilePref(LanguageOptions?)"/>
    public static string GetTessDataFilePref(this List<LanguageOptions> languageOptions)
    {
        // Null or empty list yields "rus" rather than an empty prefix that would select no data
        // file.
        if (languageOptions is null || !languageOptions.Any())
        {
            // Example: Russian and English give "rus+eng", the order kept as listed.
            return IdpConstants.TESSERACT_DEFAULT_LANGUAGE;
        }

        // Несколько языков перечисляются через +
        return string.Join('+', languageOptions.Select(GetTessDataFilePref)).ToLower();
    }
}
