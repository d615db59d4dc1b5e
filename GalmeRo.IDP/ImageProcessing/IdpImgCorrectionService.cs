/*
 * Improves the contrast of an encoded image with Emgu CV, which here reads from a file path. The
 * bytes therefore round-trip through a temporary PNG file that RunWithTmpFile writes, hands to the
 * correction delegate, overwrites with the result and deletes.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using GalmeRo.IDP.Core.Exceptions;
using GalmeRo.IDP.Core.Interfaces;
using GalmeRo.IDP.Core.Models.Parameters;
namespace GalmeRo.IDP.ImageProcessing;

public sealed class IdpImgCorrectionService : IIdpImgCorrectionService
{
    // Equalize Histogram
    public byte[] EqualizeHistogram(byte[] img, EqualizeHistParam? parameters = null)
    {
        return RunWithTmpFile(img, (string filePath) => 
        {
            // Loads the image as grayscale at a quarter of its width and height, so the output is
            // smaller than the input.
            using var mat = new Mat(filePath, ImreadModes.ReducedGrayscale4);
            var p = parameters ?? new EqualizeHistParam();
            var output = new Mat();

            if (p.UseAdaptiveMethod)
            {
                // Contrast-limited adaptive equalization over a square grid; a TileGridSize of 8
                // gives an 8×8 grid of tiles.
                CvInvoke.CLAHE(
                    mat, 
                    p.ClipLimit, 
                    new System.Drawing.Size(p.TileGridSize, p.TileGridSize),
                    output);

                // Sharpening kernel: the centre weight 5 minus the four neighbour weights sums to
                // 1, so flat areas keep their brightness while edges are boosted.
                var kernel = new ConvolutionKernelF(new float[,]
                {
                    { 0f, -1f, 0f },
                    { -1f, 5f, -1f },
                    { 0f, -1f, 0f }
                });
                CvInvoke.Filter2D(output, output, kernel, new System.Drawing.Point(0, 0), 0d, BorderType.Reflect101);
                // Otsu picks the threshold from the histogram; the 0 passed here is ignored.
                CvInvoke.Threshold(output, output, 0d, 255d, ThresholdType.Binary | ThresholdType.Otsu);
            }
            else
            {
                // Global equalization; unlike the adaptive branch, the result stays grayscale
                // instead of becoming black and white.
                CvInvoke.EqualizeHist(mat, output);
            }

            return output;
        });
    }

    /// <summary>
    /// The delegate's Mat is disposed after saving. Any failure is rethrown as
    /// ImageCorrectionException, and the finally block still removes the file, which does not throw
    /// if the write never created it.
    /// </summary>
    private static byte[] RunWithTmpFile(byte[] img, Func<string, Mat> func)
    {
        var tmp = Path.GetTempPath();
        var filename = $"{Path.ChangeExtension(Guid.NewGuid().ToString(), "png")}";
        var filePath = Path.Combine(tmp, filename);
        try
        {
            // Write to Tmp
            File.WriteAllBytes(filePath, img);

            // Run function
            using var mat = func(filePath);

            // Save image manually (filePath is overritten)
            mat.Save(filePath);

            // Read result back into a array of bytes
            byte[] data = null!;
            using (FileStream fs = File.OpenRead(filePath))
            using (BinaryReader br = new BinaryReader(fs))
            {
                data = br.ReadBytes((int)fs.Length);
            }
            
            return data;
        }
        catch (Exception e)
        {
            throw new ImageCorrectionException(e.Message, e.InnerException);
        }
        finally
        {
            // Clear Tmp
            File.Delete(filePath);
        }
    }
}
