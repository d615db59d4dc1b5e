// Stand-in for Emgu.CV.Util.VectorOfPoint / VectorOfVectorOfPoint (Emgu.CV package, not served here):
// the contours FindContours returns, each an OpenCvSharp4 point matrix.

namespace Emgu.CV.Util;

public class VectorOfPoint : IInputArray, IDisposable
{
    private readonly OpenCvSharp.Mat _mat;

    internal VectorOfPoint(OpenCvSharp.Mat mat)
    {
        _mat = mat;
    }

    OpenCvSharp.Mat IInputArray.CvMat => _mat;

    public void Dispose()
    {
        _mat.Dispose();
    }
}

public class VectorOfVectorOfPoint : IDisposable
{
    private VectorOfPoint[] _items = [];

    public int Size => _items.Length;

    public VectorOfPoint this[int index] => _items[index];

    internal void Set(OpenCvSharp.Mat[] contours)
    {
        Dispose();
        _items = contours.Select(c => new VectorOfPoint(c)).ToArray();
    }

    public void Dispose()
    {
        foreach (var item in _items)
        {
            item.Dispose();
        }
        _items = [];
    }
}
