/*
 * Pipeline step that runs histogram equalization from the correction service, not the transform
 * service, on the context image and stores the result back into it.
 */
using GalmeRo.IDP.Core.Interfaces;
using GalmeRo.IDP.Core.SerializationTypes;

namespace GalmeRo.IDP.ImageProcessing;

public sealed class IdpImageEqualizeHistogramStep : IIdpImagePipelineStep
{
    public ImageTransformOptions TransformOption => ImageTransformOptions.EqualizeHistogram;

    public void Process(IIdpImagePipelineContext context)
    {
        context.Image = context.CorrectionService
            .EqualizeHistogram(context.Image, context.ProcessingOptions.EqualizeHistParams);
    }
}
