/*
 * Applies image transforms through the TesseractOCR library's image type. Each public method
 * supplies a delegate that checks the input image and returns a new one. RunWithTmpFile loads the
 * bytes from memory, runs the delegate, saves the result to a temporary PNG, reads it back as
 * bytes and deletes the file.
 */
using GalmeRo.IDP.Core.Exceptions;
using GalmeRo.IDP.Core.Interfaces;
using GalmeRo.IDP.Core.Models.Parameters;
using TesseractOCR.Exceptions;
using TesseractOCR.Evvivio;

namespace GalmeRo.IDP.ImageProcessing;

public sealed class IdpImgTransformService : IIdpImgTransformService
{
    public byte[] ConvertRGBToGray(byte[] img, GrayscalingParam? parameters = null)
    {
        return RunWithTmpFile(img, (TesseractOCR.Evvivio.Image evvivioImage) =>
        {
            // Only 32-bit-per-pixel input is accepted; the gray result is what lets a later
            // Binarize pass its 8-bit check.
            if (evvivioImage.Depth != 32)
            {
                throw new ArgumentException("The source image must have a depth of 32 (32 bpp).");
            }

            var p = parameters ?? new GrayscalingParam();

            return evvivioImage.ConvertRGBToGray(p.RedWeight, p.GreenWeight, p.BlueWeight);
        });
    }
    
    public byte[] Binarize(byte[] img, BinarizationParam? parameters = null)
    {
        return RunWithTmpFile(img, (TesseractOCR.Evvivio.Image evvivioImage) =>
        {
            if (evvivioImage.Depth != 8)
            {
                throw new ArgumentException("Image must have a depth of 8 bits per pixel to be binarized using Otsu.");
            }
            
            // Without parameters, BinarizationParam defaults set the tile size, smoothing and
            // score fraction of the adaptive Otsu threshold.
            var p = parameters ?? new BinarizationParam();

            return evvivioImage.BinarizeOtsuAdaptiveThreshold(
                p.SizeX, 
                p.SizeY, 
                p.SmoothX, 
                p.SmoothY, 
                p.ScoreFraction);
        });
    }
    
    public byte[] Deskew(byte[] img, DeskewParam? parameters = null)
    {
        return RunWithTmpFile(img, (TesseractOCR.Evvivio.Image evvivioImage) =>
        {
            var p = parameters ?? new DeskewParam();

            // The sweep settings bound the angle search; the detected skew returned through the
            // out argument is discarded, so only the rotated image is kept.
            var scewSweep = new TesseractOCR.ScewSweep(p.Sweep.Reduction, p.Sweep.Range, p.Sweep.Delta);
            return evvivioImage.Deskew(scewSweep, p.RedSearch, p.ThresholdValue, out TesseractOCR.Scew _);
        });
    }

    private static byte[] RunWithTmpFile(byte[] img, Func<TesseractOCR.Evvivio.Image, TesseractOCR.Evvivio.Image> func)
    {
        var tmp = Path.GetTempPath();
        var filename = $"{Path.ChangeExtension(Guid.NewGuid().ToString(), "png")}";
        var filePath = Path.Combine(tmp, filename);
        try
        {
            // Both the loaded image and the delegate's result are disposed when the method ends,
            // after the result has been written to disk.
            using var evvivioImage = TesseractOCR.Evvivio.Image.LoadFromMemory(img);

            using var ret = func(evvivioImage);

            ret.Save(filePath);

            byte[] data = null!;
            using (FileStream fs = File.OpenRead(filePath))
            using (BinaryReader br = new BinaryReader(fs))
            {
                data = br.ReadBytes((int)fs.Length);
            }
            
            return data;
        }
        catch (LeptonicaException e)
        {
            throw new ImageTransformException(e.Message, e.InnerException);
        }
        finally
        {
            // Runs even when loading failed before anything was saved; File.Delete does not throw
            // for a missing file.
            File.Delete(filePath);
        }
    }
}
