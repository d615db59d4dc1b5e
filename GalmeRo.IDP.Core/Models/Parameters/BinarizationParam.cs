namespace GalmeRo.IDP.Core.Models.Parameters;

/// <summary>
/// Otsu adaptive threshold: tile size (at least 16 px each way), smoothing half-widths of the
/// threshold map, and the score fraction (0.1 is the usual value).
/// </summary>
public class BinarizationParam
{
    public int SizeX { get; set; } = 200;

    public int SizeY { get; set; } = 200;

    public int SmoothX { get; set; } = 10;

    public int SmoothY { get; set; } = 10;

    public float ScoreFraction { get; set; } = 0.1f;
}
