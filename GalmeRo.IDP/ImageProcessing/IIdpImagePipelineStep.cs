/*
 * A single image pipeline step, identified by its transform option.
 */
using GalmeRo.IDP.Core.SerializationTypes;

namespace GalmeRo.IDP.ImageProcessing;

public interface IIdpImagePipelineStep
{
    ImageTransformOptions TransformOption { get; }
    /// <summary>
    /// Returns nothing, so results go through the context.
    /// </summary>
    void Process(IIdpImagePipelineContext context);
}
