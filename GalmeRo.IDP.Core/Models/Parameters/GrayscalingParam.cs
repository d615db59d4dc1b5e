namespace GalmeRo.IDP.Core.Models.Parameters;

/// <summary>
/// Weights of the red, green and blue channels in the grey value; all three 0 take Leptonica's
/// default weights.
/// </summary>
public class GrayscalingParam
{
    public float RedWeight { get; set; }

    public float GreenWeight { get; set; }

    public float BlueWeight { get; set; }
}
