// Stand-in for Emgu.CV's array interfaces (Emgu.CV package, not served here): what the OpenCV calls
// take as input, output or both. Each hands on the OpenCvSharp4 Mat behind it.

namespace Emgu.CV;

public interface IInputArray
{
    /// <summary>
    /// The OpenCvSharp matrix the call works on (for an image with a ROI, the ROI's view).
    /// </summary>
    internal OpenCvSharp.Mat CvMat { get; }
}

public interface IOutputArray : IInputArray
{
}

public interface IInputOutputArray : IOutputArray
{
}
