/*
 * Turns a processing-options object into a ready pipeline. It finds every step class in this
 * assembly by reflection, then reorders the requested transforms so Grayscale precedes Binarize.
 * Finally it adds one matching step per requested transform, in that order, while the two services
 * are only passed through.
 */
using GalmeRo.IDP.Core.Interfaces;
using GalmeRo.IDP.Core.SerializationTypes;
using System.Linq;
using System.Reflection;

namespace GalmeRo.IDP.ImageProcessing;

public sealed class IdpImagePipelineBuilder
{
    private readonly IIdpImgTransformService _transformService;
    private readonly IIdpImgCorrectionService _correctionService;

    public IdpImagePipelineBuilder(IIdpImgTransformService transformService, IIdpImgCorrectionService correctionService)
    {
        _transformService = transformService;
        _correctionService = correctionService;
    }

    public IdpImageProcessingPipeline BuildPipeline(ImageProcessingOptions processingOptions)
    {
        // Creates one instance of each type in this assembly that implements
        // IIdpImagePipelineStep, so every step type needs a public parameterless constructor; a
        // new step class is picked up without registering it here.
        var steps = typeof(IdpImageGrayscaleStep)
            .GetTypeInfo()
            .Assembly.DefinedTypes.Where(type => type.ImplementedInterfaces.Any(i => i == typeof(IIdpImagePipelineStep)))
            .ToList()
            .Select(x => Activator.CreateInstance(x) as IIdpImagePipelineStep)
            .ToList();

        var pipeline = new IdpImageProcessingPipeline(_transformService, _correctionService, processingOptions);

        foreach (var transformOption in AdjustActions(processingOptions.TransformOptions))
        {
            // A requested option with no matching step class is skipped silently, and a repeated
            // option adds the same instance twice.
            var step = steps.Find(x => x!.TransformOption == transformOption);
            if (step is not null)
            {
                pipeline.AddStep(step);
            }
        }

        return pipeline;
    }

    /// <summary>
    /// Returns a reordered copy so the caller's list stays untouched; Binarize rejects images that
    /// are not 8 bits deep, so Grayscale must run first.
    /// </summary>
    private static List<ImageTransformOptions> AdjustActions(
        List<ImageTransformOptions> transformOptions)
    {
        var transformOptionsGatheredResult = new List<ImageTransformOptions>(transformOptions);

        if (!transformOptionsGatheredResult.Exists(x => x == ImageTransformOptions.Grayscale))
        {
            if (transformOptionsGatheredResult.Exists(x => x == ImageTransformOptions.Binarize))
            {
                // Example: [Binarize, Deskew] becomes [Grayscale, Binarize, Deskew]; a list
                // without Binarize gains nothing.
                transformOptionsGatheredResult.Insert(0, ImageTransformOptions.Grayscale);
            }
        }
        else
        {
            var binarizeIndex = transformOptionsGatheredResult.IndexOf(ImageTransformOptions.Binarize);
            var grayscaleIndex = transformOptionsGatheredResult.IndexOf(ImageTransformOptions.Grayscale);
            // Only first occurrences count. Example: [Deskew, Binarize, Grayscale] gives indexes 1
            // and 2, so Grayscale moves from 2 to 1, giving [Deskew, Grayscale, Binarize].
            if (binarizeIndex >= 0 && grayscaleIndex > binarizeIndex)
            {
                transformOptionsGatheredResult.RemoveAt(grayscaleIndex);
                transformOptionsGatheredResult.Insert(binarizeIndex, ImageTransformOptions.Grayscale);
            }
        }

        return transformOptionsGatheredResult;
    }
}
