using GalmeRo.IDP.Core.Models.Parameters;
using System.Collections.Generic;

namespace GalmeRo.IDP.Core.SerializationTypes;

/// <summary>
/// Image processing of a sample (stored as JSON): the steps in their order and the parameters of
/// each; a null parameter set means the step's defaults.
/// </summary>
public class ImageProcessingOptions
{
    public List<ImageTransformOptions> TransformOptions { get; set; } = new();

    public GrayscalingParam? GrayscalingParams { get; set; }

    public BinarizationParam? BinarizationParams { get; set; }

    public DeskewParam? DeskewParams { get; set; }

    public EqualizeHistParam? EqualizeHistParams { get; set; }
}
