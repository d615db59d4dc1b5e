// Part of the TesseractOCR replacement (the TesseractOCR package, not served here): Tesseract's page
// segmentation mode (PSM); only the members the code uses, with Tesseract's values.

namespace TesseractOCR.Enums;

public enum PageSegMode
{
    /// <summary>
    /// One uniform block of text (PSM_SINGLE_BLOCK).
    /// </summary>
    SingleBlock = 6,

    /// <summary>
    /// As much text as possible in no particular order, with orientation and script detection
    /// (PSM_SPARSE_TEXT_OSD).
    /// </summary>
    SparseTextOsd = 12
}
