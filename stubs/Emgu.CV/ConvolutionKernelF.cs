// Stand-in for Emgu.CV.ConvolutionKernelF (Emgu.CV package, not served here): a float kernel for
// Filter2D, held as an OpenCvSharp4 CV_32F matrix.

namespace Emgu.CV;

public class ConvolutionKernelF : IInputArray
{
    static ConvolutionKernelF()
    {
        NativeLibraries.EnsureLoadOrder();
    }

    private readonly OpenCvSharp.Mat _mat;

    public ConvolutionKernelF(float[,] kernel)
    {
        _mat = OpenCvSharp.Mat.FromArray(kernel);
    }

    OpenCvSharp.Mat IInputArray.CvMat => _mat;
}
