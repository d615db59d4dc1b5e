/*
 * Turns a Tesseract page result into a flat list of word elements, each holding its bounding box,
 * text, confidence and an empty list for later AI results.
 */
using GalmeRo.IDP.Core.SerializationTypes;
using TesseractOCR;
using TesseractOCR.Layout;

namespace GalmeRo.IDP.Extensions;

internal static class PageExtensions
{
    /// <summary>
    ///     Возвращает результат распознавания, в формате IdpTextElement, а не наборе OCR блоков для TesseractOCR.Page
    /// </summary>
    /// <param name="page">Результат распознавания через TesseractOCR.TesseractEngine.Process(picture)</param>
    public static List<IdpTextElement> GetWordTextElements(this Page page)
    {
        const Constants.Level wordLevel = Constants.Level.Word;
        // Walks blocks, then paragraphs, text lines and words; the Level check keeps only
        // word-level entries, and each box is read once through Value before its four geometry
        // fields are copied out.
        return page.Layout
            .SelectMany(b => b.Paragraphs).SelectMany(p => p.TextLines).SelectMany(l => l.Words)
            .Where(i => i.Level == wordLevel)
            .Select(block => new { block, boundingBox = block.BoundingBox.Value })
            .Select(i => new IdpTextElement(
                i.boundingBox.X1,
                i.boundingBox.Y1,
                i.boundingBox.Width,
                i.boundingBox.Height,
                i.block.Text,
                i.block.Confidence,
                new List<IdpAiResult>()))
            .ToList();
    }
}
