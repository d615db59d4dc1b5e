/*
 * Mutable state shared by image pipeline steps: transform and correction services, processing
 * options and the image bytes, all settable.
 */
using GalmeRo.IDP.Core.Interfaces;
using GalmeRo.IDP.Core.SerializationTypes;

namespace GalmeRo.IDP.ImageProcessing;

public interface IIdpImagePipelineContext
{
    IIdpImgTransformService TransformService { get; set; }
    IIdpImgCorrectionService CorrectionService { get; set; }
    ImageProcessingOptions ProcessingOptions { get; set; }
    byte[] Image { get; set; }
}
