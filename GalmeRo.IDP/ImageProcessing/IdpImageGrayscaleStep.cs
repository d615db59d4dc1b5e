/*
 * Pipeline step that converts the context image from RGB to gray through the transform service;
 * the builder places it before Binarize, which needs 8-bit input.
 */
using GalmeRo.IDP.Core.Interfaces;
using GalmeRo.IDP.Core.SerializationTypes;

namespace GalmeRo.IDP.ImageProcessing;

public sealed class IdpImageGrayscaleStep : IIdpImagePipelineStep
{
    public ImageTransformOptions TransformOption => ImageTransformOptions.Grayscale;

    public void Process(IIdpImagePipelineContext context)
    {
        context.Image = context.TransformService
            .ConvertRGBToGray(context.Image, context.ProcessingOptions.GrayscalingParams);
    }
}
