// Stand-in for Emgu.CV.CvInvoke (Emgu.CV package, not served here): the OpenCV functions the code
// calls, each handed on to the OpenCvSharp4 function of the same name.

using System.Drawing;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;

namespace Emgu.CV;

public static class CvInvoke
{
    /// <summary>
    /// Every public function here reaches OpenCvSharp4 only after this static constructor has run,
    /// so on Linux the system libpng, libjpeg and libzstd are already loaded by then, a step Emgu's
    /// own CvInvoke does not take.
    /// </summary>
    static CvInvoke()
    {
        NativeLibraries.EnsureLoadOrder();
    }

    public static double Threshold(IInputArray src, IOutputArray dst, double threshold, double maxValue, ThresholdType thresholdType)
    {
        return OpenCvSharp.Cv2.Threshold(src.CvMat, dst.CvMat, threshold, maxValue, (OpenCvSharp.ThresholdTypes)thresholdType);
    }

    public static Mat GetStructuringElement(ElementShape shape, Size ksize, Point anchor)
    {
        return new Mat(OpenCvSharp.Cv2.GetStructuringElement((OpenCvSharp.MorphShapes)shape,
            new OpenCvSharp.Size(ksize.Width, ksize.Height), new OpenCvSharp.Point(anchor.X, anchor.Y)));
    }

    public static void Erode(IInputArray src, IOutputArray dst, IInputArray element, Point anchor, int iterations, BorderType borderType, MCvScalar borderValue)
    {
        OpenCvSharp.Cv2.Erode(src.CvMat, dst.CvMat, element.CvMat, new OpenCvSharp.Point(anchor.X, anchor.Y), iterations,
            (OpenCvSharp.BorderTypes)borderType, ToScalar(borderValue));
    }

    public static void Dilate(IInputArray src, IOutputArray dst, IInputArray element, Point anchor, int iterations, BorderType borderType, MCvScalar borderValue)
    {
        OpenCvSharp.Cv2.Dilate(src.CvMat, dst.CvMat, element.CvMat, new OpenCvSharp.Point(anchor.X, anchor.Y), iterations,
            (OpenCvSharp.BorderTypes)borderType, ToScalar(borderValue));
    }

    public static void AddWeighted(IInputArray src1, double alpha, IInputArray src2, double beta, double gamma, IOutputArray dst)
    {
        OpenCvSharp.Cv2.AddWeighted(src1.CvMat, alpha, src2.CvMat, beta, gamma, dst.CvMat);
    }

    public static void CvtColor(IInputArray src, IOutputArray dst, ColorConversion code)
    {
        OpenCvSharp.Cv2.CvtColor(src.CvMat, dst.CvMat, (OpenCvSharp.ColorConversionCodes)code);
    }

    public static void FindContours(IInputOutputArray image, VectorOfVectorOfPoint contours, IOutputArray hierarchy, RetrType mode, ChainApproxMethod method, Point offset = default)
    {
        OpenCvSharp.Cv2.FindContours(image.CvMat, out OpenCvSharp.Mat[] found, hierarchy.CvMat,
            (OpenCvSharp.RetrievalModes)mode, (OpenCvSharp.ContourApproximationModes)method, new OpenCvSharp.Point(offset.X, offset.Y));
        contours.Set(found);
    }

    public static Rectangle BoundingRectangle(IInputArray points)
    {
        var rect = OpenCvSharp.Cv2.BoundingRect(points.CvMat);
        return new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
    }

    /// <summary>
    /// Contrast limited adaptive histogram equalization.
    /// </summary>
    public static void CLAHE(IInputArray src, double clipLimit, Size tileGridSize, IOutputArray dst)
    {
        using var clahe = OpenCvSharp.Cv2.CreateCLAHE(clipLimit, new OpenCvSharp.Size(tileGridSize.Width, tileGridSize.Height));
        clahe.Apply(src.CvMat, dst.CvMat);
    }

    public static void EqualizeHist(IInputArray src, IOutputArray dst)
    {
        OpenCvSharp.Cv2.EqualizeHist(src.CvMat, dst.CvMat);
    }

    /// <summary>
    /// Convolution with the kernel; the result keeps the source depth.
    /// </summary>
    public static void Filter2D(IInputArray src, IOutputArray dst, IInputArray kernel, Point anchor, double delta = 0, BorderType borderType = BorderType.Reflect101)
    {
        OpenCvSharp.Cv2.Filter2D(src.CvMat, dst.CvMat, -1, kernel.CvMat, new OpenCvSharp.Point(anchor.X, anchor.Y), delta,
            (OpenCvSharp.BorderTypes)borderType);
    }

    private static OpenCvSharp.Scalar ToScalar(MCvScalar value)
    {
        return new OpenCvSharp.Scalar(value.V0, value.V1, value.V2, value.V3);
    }
}
