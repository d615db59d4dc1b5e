// Stand-in for Emgu.CV.IColor (Emgu.CV package, not served here): a colour type of Image<TColor, TDepth>.

namespace Emgu.CV;

public interface IColor
{
    /// <summary>
    /// Number of channels of the colour.
    /// </summary>
    int Dimension { get; }
}
