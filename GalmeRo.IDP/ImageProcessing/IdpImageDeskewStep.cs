/*
 * Pipeline step that straightens the context image through the transform service's deskew call,
 * passing the deskew parameters held in the processing options.
 */
using GalmeRo.IDP.Core.Interfaces;
using GalmeRo.IDP.Core.SerializationTypes;

namespace GalmeRo.IDP.ImageProcessing;

public sealed class IdpImageDeskewStep : IIdpImagePipelineStep
{
    public ImageTransformOptions TransformOption => ImageTransformOptions.Deskew;

    public void Process(IIdpImagePipelineContext context)
    {
        context.Image = context.TransformService
            .Deskew(context.Image, context.ProcessingOptions.DeskewParams);
    }
}
