namespace GalmeRo.IDP.Core.Models.Parameters;

/// <summary>
/// Skew search: the sweep, the reduction of the binary search and the binarization threshold.
/// </summary>
public class DeskewParam
{
    public DeskewSweepParam Sweep { get; set; } = new();

    public int RedSearch { get; set; } = 2;

    public int ThresholdValue { get; set; } = 130;
}

/// <summary>
/// Skew sweep: image reduction, angle range (degrees either way) and angle step.
/// </summary>
public class DeskewSweepParam
{
    public int Reduction { get; set; } = 4;

    public float Range { get; set; } = 7.0f;

    public float Delta { get; set; } = 1.0f;
}
