/*
 * Pipeline step that replaces the context image with its binarized form from the transform
 * service, using the binarization parameters held in the processing options.
 */
using GalmeRo.IDP.Core.Interfaces;
using GalmeRo.IDP.Core.SerializationTypes;

namespace GalmeRo.IDP.ImageProcessing;

public sealed class IdpImageBinarizeStep : IIdpImagePipelineStep
{
    public ImageTransformOptions TransformOption => ImageTransformOptions.Binarize;

    public void Process(IIdpImagePipelineContext context)
    {
        context.Image = context.TransformService.Binarize(context.Image, context.ProcessingOptions.BinarizationParams);
    }
}
