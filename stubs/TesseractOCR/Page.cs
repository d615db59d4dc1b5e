// Part of the TesseractOCR replacement (the TesseractOCR package, not served here): the recognition of
// one image by an engine, limited to RegionOfInterest; it is recognized again after the region changes.

using TesseractOCR.Interop;
using TesseractOCR.Layout;

namespace TesseractOCR;

public sealed class Page : IDisposable
{
    private readonly Engine _engine;
    private Rect _regionOfInterest;
    private bool _recognized;

    internal Page(Engine engine, Evvivio.Image image)
    {
        _engine = engine;
        Image = image;
        _regionOfInterest = new Rect(0, 0, image.Width, image.Height);
    }

    public Evvivio.Image Image { get; }

    public Rect RegionOfInterest
    {
        get => _regionOfInterest;
        set
        {
            TessApi.TessBaseAPISetRectangle(_engine.Handle, value.X1, value.Y1, value.Width, value.Height);
            _regionOfInterest = value;
            _recognized = false;
        }
    }

    /// <summary>
    /// The recognized text of the region.
    /// </summary>
    public string Text
    {
        get
        {
            Recognize();
            return TessApi.TakeText(TessApi.TessBaseAPIGetUTF8Text(_engine.Handle)) ?? string.Empty;
        }
    }

    /// <summary>
    /// The mean confidence of the region's words, from 0 to 1.
    /// </summary>
    public float MeanConfidence
    {
        get
        {
            Recognize();
            return TessApi.TessBaseAPIMeanTextConf(_engine.Handle) / 100.0f;
        }
    }

    /// <summary>
    /// The blocks of the region; each holds its paragraphs, text lines, words and symbols.
    /// </summary>
    public Blocks Layout
    {
        get
        {
            Recognize();
            return new Blocks(_engine.Handle);
        }
    }

    private void Recognize()
    {
        if (_recognized)
        {
            return;
        }

        if (TessApi.TessBaseAPIRecognize(_engine.Handle, IntPtr.Zero) != 0)
        {
            throw new InvalidOperationException("Tesseract failed to recognize the image.");
        }

        _recognized = true;
    }

    public void Dispose()
    {
        if (_engine.Handle != IntPtr.Zero)
        {
            TessApi.TessBaseAPIClear(_engine.Handle);
        }
    }
}
