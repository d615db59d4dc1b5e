namespace GalmeRo.IDP.Core.Models.Parameters;

/// <summary>
/// Histogram equalization: plain, or adaptive (CLAHE) with a clip limit and a square tile grid.
/// </summary>
public class EqualizeHistParam
{
    public bool UseAdaptiveMethod { get; set; }

    public double ClipLimit { get; set; } = 40.0;

    public int TileGridSize { get; set; } = 8;
}
