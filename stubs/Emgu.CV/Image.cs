// Stand-in for Emgu.CV.Image<TColor, TDepth> (Emgu.CV package, not served here), over an OpenCvSharp4
// Mat. Called members only. As in Emgu, a set ROI limits Width, Height, Clone and the OpenCV calls to
// that region.

using System.Drawing;

namespace Emgu.CV;

public class Image<TColor, TDepth> : IInputOutputArray, IDisposable
    where TColor : struct, IColor
    where TDepth : new()
{
    static Image()
    {
        NativeLibraries.EnsureLoadOrder();
    }

    private readonly OpenCvSharp.Mat _mat;
    private Rectangle _roi;
    private OpenCvSharp.Mat? _roiView;

    /// <summary>
    /// Reads the image file, converting it to the colour type (one or three channels).
    /// </summary>
    public Image(string fileName)
    {
        var mode = default(TColor).Dimension == 1 ? OpenCvSharp.ImreadModes.Grayscale : OpenCvSharp.ImreadModes.Color;
        _mat = OpenCvSharp.Cv2.ImRead(fileName, mode);
        if (_mat.Empty())
        {
            throw new ArgumentException($"Unable to load image from file \"{fileName}\".");
        }
    }

    private Image(OpenCvSharp.Mat mat)
    {
        _mat = mat;
    }

    /// <summary>
    /// The region of interest; the whole image when none is set (or Rectangle.Empty is set).
    /// </summary>
    public Rectangle ROI
    {
        get => _roi.IsEmpty ? new Rectangle(0, 0, _mat.Width, _mat.Height) : _roi;
        set
        {
            _roiView?.Dispose();
            _roi = value;
            _roiView = value.IsEmpty ? null : new OpenCvSharp.Mat(_mat, new OpenCvSharp.Rect(value.X, value.Y, value.Width, value.Height));
        }
    }

    public int Width => Current.Width;

    public int Height => Current.Height;

    /// <summary>
    /// A copy of the image, of the ROI only when one is set.
    /// </summary>
    public Image<TColor, TDepth> Clone()
    {
        return new Image<TColor, TDepth>(Current.Clone());
    }

    private OpenCvSharp.Mat Current => _roiView ?? _mat;

    OpenCvSharp.Mat IInputArray.CvMat => Current;

    public void Dispose()
    {
        _roiView?.Dispose();
        _mat.Dispose();
    }
}
