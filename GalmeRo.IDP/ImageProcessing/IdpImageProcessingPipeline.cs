/*
 * Holds an ordered list of steps plus the services and options they need. It runs the steps in the
 * order AddStep received them, and each step's output image becomes the next step's input.
 */
using GalmeRo.IDP.Core.Interfaces;
using GalmeRo.IDP.Core.SerializationTypes;

namespace GalmeRo.IDP.ImageProcessing;

public sealed class IdpImageProcessingPipeline
{
    private readonly List<IIdpImagePipelineStep> _steps;
    private readonly IIdpImgTransformService _transformService;
    private readonly IIdpImgCorrectionService _correctionService;
    private readonly ImageProcessingOptions _processingOptions;

    public IdpImageProcessingPipeline(IIdpImgTransformService transformService,
        IIdpImgCorrectionService correctionService, ImageProcessingOptions processingOptions)
    {
        _steps = new List<IIdpImagePipelineStep>();

        _transformService = transformService;
        _correctionService = correctionService;
        _processingOptions = processingOptions;
    }

    public void AddStep(IIdpImagePipelineStep step)
    {
        _steps.Add(step);
    }

    public byte[] ExecutePipeline(byte[] image)
    {
        // A fresh context on each call keeps separate runs from sharing an image; with no steps
        // the input array is returned unchanged.
        var context =
            new IdpImagePipelineContext(_transformService, _correctionService, _processingOptions, image);

        foreach (var step in _steps)
        {
            step.Process(context);
        }

        return context.Image;
    }
}
