/*
 * Constants shared across the IDP code: the default storage folder, the processor delay, OCR data
 * folder and language codes, PDF settings, and the accepted image file extensions.
 */
using GalmeRo.Common.Enums;
using System;
using System.Collections.Generic;

namespace GalmeRo.IDP.Core.Constants;

public static class IdpConstants
{
    public const string STORAGE_DEFAULT_FOLDER = "IdpStorage";

    public const int PROCESSOR_DEFAULT_DELAY_SEC = 30;

    public const string TESSERACT_DEFAULT_FOLDER = "Tessdata";
    /// <summary>
    /// The default option is Russian, and it pairs with the default language code "rus".
    /// </summary>
    public const LanguageOptions TESSERACT_DEFAULT_LANGUAGE_OPTION = LanguageOptions.Russian;
    public const string TESSERACT_DEFAULT_LANGUAGE = "rus";
    public const string TESSERACT_RU_LANGUAGE = "rus";
    public const string TESSERACT_EN_LANGUAGE = "eng";
    public const string TESSERACT_PR_LANGUAGE = "por";
    public const string TESSERACT_SP_LANGUAGE = "spa";

    public const string PdfExtension = "pdf";
    public const string PdfContentType = "application/pdf";
    public const int PdfPageNumber = 1;

    /// <summary>
    /// Lookups ignore case, so ".JPG" matches. Entries keep the leading dot, unlike PdfExtension,
    /// which has none.
    /// </summary>
    public static readonly HashSet<string> AllowedImageExtensions = new(StringComparer.OrdinalIgnoreCase)
    {
        ".jpg", ".jpeg", ".png", ".bmp", ".tiff", ".tif"
    };
}
