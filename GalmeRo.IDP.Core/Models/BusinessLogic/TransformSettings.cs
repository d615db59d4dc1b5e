/*
 * Holds two float ratios, one for the X axis and one for Y.
 */
namespace GalmeRo.IDP.Core.Models.BusinessLogic;

public class TransformSettings
{
    public float RatioX { get; set; }
    public float RatioY { get; set; }
}
