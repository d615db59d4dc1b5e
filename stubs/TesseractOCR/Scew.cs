// Part of the TesseractOCR replacement (the TesseractOCR package, not served here): the sweep of a skew
// search (ScewSweep) and the skew found (Scew), as Leptonica's pixDeskewGeneral takes and gives them.

namespace TesseractOCR;

public readonly struct ScewSweep
{
    /// <param name="reduction">Image reduction for the sweep (1, 2, 4 or 8).</param>
    /// <param name="range">Half the range of angles searched, in degrees.</param>
    /// <param name="delta">Angle step of the sweep, in degrees.</param>
    public ScewSweep(int reduction, float range, float delta)
    {
        Reduction = reduction;
        Range = range;
        Delta = delta;
    }

    public int Reduction { get; }

    public float Range { get; }

    public float Delta { get; }
}

public readonly struct Scew
{
    internal Scew(float angle, float confidence)
    {
        Angle = angle;
        Confidence = confidence;
    }

    /// <summary>
    /// The skew angle found, in degrees.
    /// </summary>
    public float Angle { get; }

    public float Confidence { get; }
}
