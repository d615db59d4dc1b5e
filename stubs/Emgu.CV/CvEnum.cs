// Stand-in for the Emgu.CV.CvEnum enumerations (Emgu.CV package, not served here). Only the members
// the code uses, with OpenCV's values, so they pass to OpenCvSharp4 unchanged.

namespace Emgu.CV.CvEnum;

public enum ThresholdType
{
    Binary = 0,
    BinaryInv = 1,
    Otsu = 8
}

public enum ElementShape
{
    Rectangle = 0
}

public enum BorderType
{
    Reflect101 = 4
}

public enum ColorConversion
{
    Bgr2Gray = 6
}

public enum RetrType
{
    Ccomp = 2
}

public enum ChainApproxMethod
{
    ChainApproxSimple = 2
}

public enum ImreadModes
{
    ReducedGrayscale4 = 32
}
