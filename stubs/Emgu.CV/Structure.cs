// Stand-in for the Emgu.CV.Structure types the code uses (Emgu.CV package, not served here).

namespace Emgu.CV.Structure;

/// <summary>
/// Blue-green-red colour: three channels.
/// </summary>
public struct Bgr : IColor
{
    public int Dimension => 3;
}

/// <summary>
/// Four double values, e.g. a border value.
/// </summary>
public struct MCvScalar
{
    public MCvScalar(double v0, double v1 = 0, double v2 = 0, double v3 = 0)
    {
        V0 = v0;
        V1 = v1;
        V2 = v2;
        V3 = v3;
    }

    public double V0;
    public double V1;
    public double V2;
    public double V3;
}
