// Part of the TesseractOCR replacement (the TesseractOCR package, not served here): Tesseract's OCR
// engine mode (OEM); only the member the code uses, with Tesseract's value.

namespace TesseractOCR.Enums;

public enum EngineMode
{
    /// <summary>
    /// Whatever the language data supports (OEM_DEFAULT).
    /// </summary>
    Default = 3
}
