/*
 * Mutable state carried through one pipeline run: each step reads Image and replaces it with the
 * service's result, so the next step sees that new array, while the services and options stay as
 * constructed.
 */
using GalmeRo.IDP.Core.Interfaces;
using GalmeRo.IDP.Core.SerializationTypes;

namespace GalmeRo.IDP.ImageProcessing;

public sealed class IdpImagePipelineContext : IIdpImagePipelineContext
{
    public IdpImagePipelineContext(IIdpImgTransformService transformService,
        IIdpImgCorrectionService correctionService, ImageProcessingOptions processingOptions, byte[] image)
    {
        TransformService = transformService;
        CorrectionService = correctionService;
        ProcessingOptions = processingOptions;
        Image = image;
    }

    public IIdpImgTransformService TransformService { get; set; }
    public IIdpImgCorrectionService CorrectionService { get; set; }
    public ImageProcessingOptions ProcessingOptions { get; set; }
    public byte[] Image { get; set; }
}
