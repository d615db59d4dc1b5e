// Stand-in for Emgu.CV.Mat (Emgu.CV package, not served here), over an OpenCvSharp4 Mat. Called
// members only.

using Emgu.CV.CvEnum;

namespace Emgu.CV;

public class Mat : IInputOutputArray, IDisposable
{
    static Mat()
    {
        NativeLibraries.EnsureLoadOrder();
    }

    private readonly OpenCvSharp.Mat _mat;

    public Mat()
    {
        _mat = new OpenCvSharp.Mat();
    }

    /// <summary>
    /// Reads the image file in the given mode; an unreadable file gives an empty matrix.
    /// </summary>
    public Mat(string fileName, ImreadModes loadType)
    {
        _mat = OpenCvSharp.Cv2.ImRead(fileName, (OpenCvSharp.ImreadModes)loadType);
    }

    internal Mat(OpenCvSharp.Mat mat)
    {
        _mat = mat;
    }

    /// <summary>
    /// Writes the image in the format its extension names.
    /// </summary>
    public void Save(string fileName)
    {
        if (!OpenCvSharp.Cv2.ImWrite(fileName, _mat))
        {
            throw new IOException($"Unable to save image to file \"{fileName}\".");
        }
    }

    OpenCvSharp.Mat IInputArray.CvMat => _mat;

    public void Dispose()
    {
        _mat.Dispose();
    }
}
