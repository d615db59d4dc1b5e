// Part of the TesseractOCR replacement (the TesseractOCR package, not served here): a Tesseract engine
// of Debian's libtesseract, loaded with the language data (<language>.traineddata, several joined with
// '+') found in dataPath.

using TesseractOCR.Enums;
using TesseractOCR.Interop;

namespace TesseractOCR;

public sealed class Engine : IDisposable
{
    private IntPtr _handle;

    public Engine(string dataPath, string language, EngineMode engineMode)
    {
        _handle = TessApi.TessBaseAPICreate();
        if (TessApi.TessBaseAPIInit2(_handle, dataPath, language, (int)engineMode) != 0)
        {
            TessApi.TessBaseAPIDelete(_handle);
            _handle = IntPtr.Zero;
            throw new InvalidOperationException($"Failed to initialise the Tesseract engine with language \"{language}\" from \"{dataPath}\".");
        }
    }

    internal IntPtr Handle => _handle;

    /// <summary>
    /// Sets the image to recognize; recognition runs when the page's text, confidence or layout is
    /// first read. The page must be disposed before the engine processes another image.
    /// </summary>
    public Page Process(Evvivio.Image image, PageSegMode pageSegMode)
    {
        TessApi.TessBaseAPISetPageSegMode(_handle, (int)pageSegMode);
        TessApi.TessBaseAPISetImage2(_handle, image.Handle);
        return new Page(this, image);
    }

    public void Dispose()
    {
        if (_handle != IntPtr.Zero)
        {
            TessApi.TessBaseAPIDelete(_handle);
            _handle = IntPtr.Zero;
        }
    }
}
