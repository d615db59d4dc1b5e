// Part of the TesseractOCR replacement (the TesseractOCR package, not served here): the levels of the
// page layout, with the values of Tesseract's page iterator levels (RIL_BLOCK … RIL_SYMBOL).

namespace TesseractOCR;

public static class Constants
{
    public enum Level
    {
        Block = 0,
        Paragraph = 1,
        TextLine = 2,
        Word = 3,
        Symbol = 4
    }
}
