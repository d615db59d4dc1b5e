// Part of the TesseractOCR replacement (the TesseractOCR package, not served here): an element of the
// page layout at one level. Each element is also the enumerator of its level: all levels share one
// Tesseract result iterator, which the enumeration moves through the page in reading order.

using TesseractOCR.Interop;

namespace TesseractOCR.Layout;

public abstract class EnumeratorBase
{
    private readonly Constants.Level? _parentLevel;
    private bool _started;

    private protected EnumeratorBase(IntPtr resultIterator, Constants.Level level, Constants.Level? parentLevel)
    {
        ResultIterator = resultIterator;
        Level = level;
        _parentLevel = parentLevel;
    }

    private protected IntPtr ResultIterator { get; }

    private IntPtr PageIterator => TessApi.TessResultIteratorGetPageIterator(ResultIterator);

    public Constants.Level Level { get; }

    /// <summary>
    /// The recognized text of the element; null when it has none.
    /// </summary>
    public string? Text => TessApi.TakeText(TessApi.TessResultIteratorGetUTF8Text(ResultIterator, (int)Level));

    /// <summary>
    /// Confidence of the element's text, from 0 to 100.
    /// </summary>
    public float Confidence => TessApi.TessResultIteratorConfidence(ResultIterator, (int)Level);

    /// <summary>
    /// The element's box in image pixels; null when there is no element here.
    /// </summary>
    public Rect? BoundingBox =>
        TessApi.TessPageIteratorBoundingBox(PageIterator, (int)Level, out var left, out var top, out var right, out var bottom) != 0
            ? new Rect(left, top, right - left, bottom - top)
            : null;

    /// <summary>
    /// Moves to the next element of this level inside the parent element (the whole page for
    /// blocks); the first call stays on the element the iterator is at.
    /// </summary>
    private protected bool MoveNextElement()
    {
        if (ResultIterator == IntPtr.Zero)
        {
            return false;
        }

        if (!_started)
        {
            _started = true;
            return BoundingBox.HasValue;
        }

        if (_parentLevel.HasValue && TessApi.TessPageIteratorIsAtFinalElement(PageIterator, (int)_parentLevel.Value, (int)Level) != 0)
        {
            return false;
        }

        return TessApi.TessPageIteratorNext(PageIterator, (int)Level) != 0;
    }
}
