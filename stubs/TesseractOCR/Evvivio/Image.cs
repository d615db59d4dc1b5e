// Part of the TesseractOCR replacement (the TesseractOCR package's image type, under the namespace
// the code names): a Leptonica image (Pix) of Debian's liblept, with the operations the code calls.

using TesseractOCR.Exceptions;
using TesseractOCR.Interop;

namespace TesseractOCR.Evvivio;

public sealed class Image : IDisposable
{
    private IntPtr _handle;

    private Image(IntPtr handle)
    {
        _handle = handle;
    }

    internal IntPtr Handle => _handle;

    public int Width => LeptonicaApi.pixGetWidth(_handle);

    public int Height => LeptonicaApi.pixGetHeight(_handle);

    /// <summary>
    /// Bits per pixel: 1, 2, 4, 8, 16 or 32.
    /// </summary>
    public int Depth => LeptonicaApi.pixGetDepth(_handle);

    /// <summary>
    /// Decodes an image file held in memory (PNG, JPEG, TIFF, BMP, GIF, WebP, PNM …).
    /// </summary>
    public static Image LoadFromMemory(byte[] bytes)
    {
        var handle = LeptonicaApi.pixReadMem(bytes, (nuint)bytes.Length);
        if (handle == IntPtr.Zero)
        {
            throw new IOException("Failed to load image from memory.");
        }

        return new Image(handle);
    }

    /// <summary>
    /// Another reference to the same image data; each reference is disposed on its own.
    /// </summary>
    public Image Clone()
    {
        return new Image(LeptonicaApi.pixClone(_handle));
    }

    /// <summary>
    /// Writes the image in the format its file extension names (PNG when it names none).
    /// </summary>
    public void Save(string filename)
    {
        if (LeptonicaApi.pixWriteImpliedFormat(filename, _handle, 0, 0) != 0)
        {
            throw new IOException($"Failed to save image to \"{filename}\".");
        }
    }

    /// <summary>
    /// 8 bpp grey image of a 32 bpp colour image; the weights should add up to 1, all 0 take
    /// Leptonica's defaults.
    /// </summary>
    public Image ConvertRGBToGray(float rwt, float gwt, float bwt)
    {
        var handle = LeptonicaApi.pixConvertRGBToGray(_handle, rwt, gwt, bwt);
        if (handle == IntPtr.Zero)
        {
            throw new LeptonicaException("Failed to convert image to grayscale.");
        }

        return new Image(handle);
    }

    /// <summary>
    /// 1 bpp image of an 8 bpp image by Otsu thresholds computed per tile of sx by sy pixels.
    /// </summary>
    public Image BinarizeOtsuAdaptiveThreshold(int sx, int sy, int smoothX, int smoothY, float scoreFraction)
    {
        if (LeptonicaApi.pixOtsuAdaptiveThreshold(_handle, sx, sy, smoothX, smoothY, scoreFraction, IntPtr.Zero, out var handle) != 0
            || handle == IntPtr.Zero)
        {
            throw new LeptonicaException("Failed to binarize image with Otsu adaptive threshold.");
        }

        return new Image(handle);
    }

    /// <summary>
    /// The image rotated by the skew found with the sweep and binary search; the skew is given out.
    /// </summary>
    public Image Deskew(ScewSweep sweep, int redSearch, int thresh, out Scew scew)
    {
        var handle = LeptonicaApi.pixDeskewGeneral(_handle, sweep.Reduction, sweep.Range, sweep.Delta, redSearch, thresh, out var angle, out var confidence);
        if (handle == IntPtr.Zero)
        {
            throw new LeptonicaException("Failed to deskew image.");
        }

        scew = new Scew(angle, confidence);
        return new Image(handle);
    }

    public void Dispose()
    {
        if (_handle != IntPtr.Zero)
        {
            LeptonicaApi.pixDestroy(ref _handle);
        }
    }
}
